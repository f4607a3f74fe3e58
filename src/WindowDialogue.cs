/*
 * Dialogue window that shows the speaker's type name and portrait and types the message out one
 * character per fixed update.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WindowDialogue : Window
{
    [SerializeField]
    private UnitSpriteContainer portraitSprites;

    public Image portrait;
    public TextMeshProUGUI charName;
    public TextMeshProUGUI dialogueText;

    private string message;
    public float letterPause = 5f;

    public void Setup(UNIT_TYPE type, string dialogue)
    {
        charName.text = type.ToString();
        portrait.sprite = portraitSprites.GetPortrait(type);
        message = dialogue;
        dialogueText.text = "";
        // Stops an earlier typing run so a new message does not interleave with the old one's
        // letters.
        StopAllCoroutines();
        StartCoroutine(TypeText());
    }

    IEnumerator TypeText()
    {
        foreach (char letter in message.ToCharArray())
        {
            dialogueText.text += letter;
            // At a 0.02 second fixed step, a 50-character line takes about one second.
            yield return new WaitForFixedUpdate();
        }
    }
}
