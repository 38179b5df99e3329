/*
 * Animates a cipher diagram by lighting one column at a time across rows of child renderers:
 * plaintext, key, ciphertext and optionally keyword. Start caches each row's child Renderer
 * components by index, so child i of every row belongs to column i. With no scrambler disc,
 * StandardUpdate moves the highlight every 1.1 s. With a disc, MechUpdate also slides the disc and
 * scrolls a texture in step with the highlight. The highlight wraps after the last plaintext
 * child, so every other row needs at least that many children.
 */
using UnityEngine;

public class MonoTitleAnimation : MonoBehaviour
{
    public Transform plaintext;
    private Renderer[] plaintextChildren;

    public Transform keytext;
    private Renderer[] keytextChildren;

    public Transform ciphertext;
    private Renderer[] ciphertextChildren;

    public Transform keywordtext;
    private Renderer[] keywordtextChildren;

    public Transform scramblerDisc;
    /// <summary>
    /// MechUpdate scrolls the texture's x offset toward this value, which grows by 0.0385 per
    /// column.
    /// </summary>
    private float scramblerXOffsetTarget;
    public Material scramblerTextTexture;
    public Transform scramblerWiresParent;
    private Renderer[] scramblerWiresChildren;

    /// <summary>
    /// The current column, shared by both update modes and wrapped at plaintext's child count.
    /// </summary>
    private int highlightIndex;
    private float timer;
    private float selectTimer;
    private float scramblerTimer;
    private float deselectTimer;

    private void Start()
    {
        plaintextChildren = new Renderer[plaintext.childCount];
        for (int i = 0; i < plaintext.childCount; i++)
        {
            plaintextChildren[i] = plaintext.GetChild(i).GetComponent<Renderer>();
        }

        keytextChildren = new Renderer[keytext.childCount];
        for (int i = 0; i < keytext.childCount; i++)
        {
            keytextChildren[i] = keytext.GetChild(i).GetComponent<Renderer>();
        }

        ciphertextChildren = new Renderer[ciphertext.childCount];
        for (int i = 0; i < ciphertext.childCount; i++)
        {
            ciphertextChildren[i] = ciphertext.GetChild(i).GetComponent<Renderer>();
        }

        if (keywordtext != null)
        {
            keywordtextChildren = new Renderer[keywordtext.childCount];
            for (int i = 0; i < keywordtext.childCount; i++)
            {
                keywordtextChildren[i] = keywordtext.GetChild(i).GetComponent<Renderer>();
            }
        }

        if (scramblerWiresParent != null)
        {
            scramblerWiresChildren = new Renderer[scramblerWiresParent.childCount];
            for (int i = 0; i < scramblerWiresParent.childCount; i++)
            {
                scramblerWiresChildren[i] = scramblerWiresParent.GetChild(i).GetComponent<Renderer>();
            }
        }

        // The timers start staggered on a shared 2.2 s period: the disc moves after 1.1 s, the
        // highlight turns on after 1.4 s and off after 3.1 s. Each later column repeats this 2.2 s
        // later, so the disc moves 0.3 s before its column lights and the column stays lit for 1.7
        // s.
        scramblerTimer = 1.1f;
        selectTimer = 0.8f;
        deselectTimer = -0.9f;
    }
    private void Update()
    {
        // Having a disc reference selects mech mode. That mode also needs keywordtext and
        // scramblerWiresParent assigned, because MechUpdate indexes their arrays without checks.
        if (scramblerDisc != null)
        {
            MechUpdate();
        }
        else
        {
            StandardUpdate();
        }
    }
    private void StandardUpdate()
    {
        timer += Time.deltaTime;

        if (timer > 1.1f)
        {
            // Turn off highlight
            plaintextChildren[highlightIndex].enabled = false;
            keytextChildren[highlightIndex].enabled = false;
            ciphertextChildren[highlightIndex].enabled = false;
            if (keywordtext != null)
            {
                keywordtextChildren[highlightIndex].enabled = false;
            }

            highlightIndex++;

            if (highlightIndex >= plaintext.childCount)
            {
                highlightIndex = 0;
            }

            // Turn on highlight
            plaintextChildren[highlightIndex].enabled = true;
            keytextChildren[highlightIndex].enabled = true;
            ciphertextChildren[highlightIndex].enabled = true;
            if (keywordtext != null)
            {
                keywordtextChildren[highlightIndex].enabled = true;
            }

            timer = 0f;
        }
    }
    private void MechUpdate()
    {
        scramblerTimer += Time.deltaTime;
        selectTimer += Time.deltaTime;
        deselectTimer += Time.deltaTime;

        // The texture scrolls at 0.8 offset units per second, so each 0.0385 step takes about 0.05
        // s.
        if (!Mathf.Approximately(scramblerTextTexture.mainTextureOffset.x, scramblerXOffsetTarget))
        {
            scramblerTextTexture.mainTextureOffset = new Vector2(Mathf.MoveTowards(scramblerTextTexture.mainTextureOffset.x, scramblerXOffsetTarget, 0.8f * Time.deltaTime), 0f);
        }

        if (scramblerTimer > 2.2f)
        {
            // The disc's x moves 0.24 further left per column: column 0 gives -2.84 and column 1
            // gives -3.08.
            scramblerDisc.localPosition = new Vector3(-2.6f - (highlightIndex + 1) * 0.24f, -6.54f, 0f);
            scramblerXOffsetTarget += 0.0385f;
            scramblerTimer = 0f;
        }

        if (selectTimer > 2.2f)
        {
            // Turn on highlight
            plaintextChildren[highlightIndex].enabled = true;
            keytextChildren[highlightIndex].enabled = true;
            keywordtextChildren[highlightIndex].enabled = true;
            ciphertextChildren[highlightIndex].enabled = true;
            scramblerWiresChildren[highlightIndex].enabled = true;

            selectTimer = 0f;
        }

        if (deselectTimer > 2.2f)
        {
            // Turn off highlight
            plaintextChildren[highlightIndex].enabled = false;
            keytextChildren[highlightIndex].enabled = false;
            keywordtextChildren[highlightIndex].enabled = false;
            ciphertextChildren[highlightIndex].enabled = false;
            scramblerWiresChildren[highlightIndex].enabled = false;

            highlightIndex++;

            // On wrap the disc snaps back to -2.6 and the texture target returns to 0, and the
            // texture then scrolls back at the same 0.8 per second.
            if (highlightIndex >= plaintext.childCount)
            {
                highlightIndex = 0;
                scramblerDisc.localPosition = new Vector3(-2.6f, -6.54f, 0f);
                scramblerXOffsetTarget = 0f;
            }

            deselectTimer = 0f;
        }
    }
}
