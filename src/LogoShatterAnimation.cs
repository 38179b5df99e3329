using UnityEngine;

/// <summary>
/// The shards of a console's logo, one renderer on each child, hidden until the logo breaks: then
/// they fly outward from the logo's centre while they fade, and are hidden again.
/// </summary>
public class LogoShatterAnimation : MonoBehaviour
{
    private Renderer[] shards;
    private Vector3[] shardStartPositions;
    private float shatterTween = 1f;

    private void Start()
    {
        shards = new Renderer[transform.childCount];
        shardStartPositions = new Vector3[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            shards[i] = transform.GetChild(i).GetComponent<Renderer>();
            shardStartPositions[i] = shards[i].transform.localPosition;
        }
    }

    private void Update()
    {
        if (shatterTween == 1f)
        {
            return;
        }
        // 0.8 per second: the shards fly for 1.25 s, ending at four times their distance.
        shatterTween = Mathf.MoveTowards(shatterTween, 1f, 0.8f * Time.deltaTime);
        for (int i = 0; i < shards.Length; i++)
        {
            shards[i].transform.localPosition = shardStartPositions[i] * Mathf.Lerp(1f, 4f, shatterTween);
            Color shardColour = shards[i].material.color;
            shards[i].material.color = new Color(shardColour.r, shardColour.g, shardColour.b, 1f - shatterTween);
            shards[i].enabled = shatterTween < 1f;
        }
    }

    public void PlayShatterAnimation()
    {
        shatterTween = 0f;
        for (int i = 0; i < shards.Length; i++)
        {
            shards[i].enabled = true;
        }
    }
}
