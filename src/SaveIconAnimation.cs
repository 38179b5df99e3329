/*
 * Fades a save icon and its percentage text in and out together by moving one shared alpha toward
 * a target each frame. FlashSaveIcon raises the target to full and sets the text. Update fades in
 * until the target is reached, then drops the target to zero so the same alpha fades back out more
 * slowly.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SaveIconAnimation : MonoBehaviour
{
	private float saveIconAlpha;
	private float saveIconAlphaTarget;
	
	private Material saveIconMat;
	
	private TextMeshPro saveText;
	
	private SaveManager saveManager;
	
    // Start is called before the first frame update
    void Start()
    {
        saveIconMat = GameObject.Find("Save Icon").GetComponent<Renderer>().sharedMaterial;
		saveText = GameObject.Find("Save Percentage").GetComponent<TextMeshPro>();
		
		saveIconAlpha = 0f;
		saveIconAlphaTarget = 0f;
		
		saveIconMat.SetColor("_Color", new Color(1f, 1f, 1f, saveIconAlpha));
		saveText.color = new Color(1f, 1f, 1f, saveIconAlpha);
    }

    // Update is called once per frame
    void Update()
    {
		if (saveIconAlpha < saveIconAlphaTarget) // Fade in
		{
			// At 1.65 per second a fade from 0 to 1 takes about 0.6 s, while the 0.23 rate below
			// takes about 4.3 s to fade back. SharedMaterial means the alpha change reaches every
			// renderer using that material.
			saveIconAlpha = Mathf.MoveTowards(saveIconAlpha, saveIconAlphaTarget, 1.65f * Time.deltaTime);
			saveIconMat.SetColor("_Color", new Color(1f, 1f, 1f, saveIconAlpha));
			saveText.color = new Color(1f, 1f, 1f, saveIconAlpha);
			
			if (saveIconAlpha >= saveIconAlphaTarget)
			{
				saveIconAlphaTarget = 0f;
			}
		}
		else if (saveIconAlpha > saveIconAlphaTarget) // Fade out
		{
			saveIconAlpha = Mathf.MoveTowards(saveIconAlpha, saveIconAlphaTarget, 0.23f * Time.deltaTime);
			saveIconMat.SetColor("_Color", new Color(1f, 1f, 1f, saveIconAlpha));
			saveText.color = new Color(1f, 1f, 1f, saveIconAlpha);
		}
    }
	
	public void FlashSaveIcon(string percentageText) 
	{
		saveIconAlphaTarget = 1f;
		saveText.text = percentageText;
	}
}
