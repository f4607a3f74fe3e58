/*
 * Drives a unit's floating info flag. It turns to face the main camera every frame and plays a
 * feedback animation with hit, critical or miss text and icon. It also rebuilds the status effect
 * icons from a unit's effect list and shows or hides the down and co-op icons. The animator,
 * status effect bar and effect prefab are inherited members.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnitFlag : UnitInfoElement
{
    [SerializeField]
    private Sprite missFeedbackIconSprite = null;
    [SerializeField]
    private Sprite hitFeedbackIconSprite = null;
    [SerializeField]
    private Sprite critHitFeedbackIconSprite = null;
    [SerializeField]
    private Image damageFeedbackIcon = null;
    [SerializeField]
    private Image downIcon = null;
    [SerializeField]
    private Image coopIcon = null;

    [SerializeField]
    private TextMeshProUGUI damageFeedbackText = null;

    private void Awake()
    {
        // The icons are optional and null-checked, but the feedback text must be assigned; all
        // three start hidden.
        damageFeedbackIcon?.gameObject?.SetActive( false );
        downIcon?.gameObject?.SetActive(false);
        damageFeedbackText.enabled = false;
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// LateUpdate runs after every Update, so any camera movement made this frame is already
    /// included when the flag turns to match it.
    /// </summary>
    void LateUpdate()
    {
        // Billboard the health bars
        this.transform.LookAt(
            transform.position + Camera.main.transform.rotation * Vector3.forward,
            Camera.main.transform.rotation * Vector3.up
        );
    }

    public void ShowDamageFeedback(int damage, bool crit)
    {
        if(crit)
        {
            // E.g. 12 damage on a crit reads "12!" in the critical color; the sprite swap is
            // skipped when no icon is assigned.
            damageFeedbackText.text = damage.ToString() + "!";
            damageFeedbackText.color = GameManager.Instance.GameColors.CriticalHit;
            if (damageFeedbackIcon) damageFeedbackIcon.sprite = critHitFeedbackIconSprite;
        }
        else
        {
            damageFeedbackText.text = damage.ToString();
            damageFeedbackText.color = GameManager.Instance.GameColors.Damage;
            if (damageFeedbackIcon) damageFeedbackIcon.sprite = hitFeedbackIconSprite;
        }
        animator.Play("ShowFeedback");
    }

    internal void ShowMissFeedback()
    {
        // Only the text and icon change, so the text keeps the color of the last hit.
        damageFeedbackText.text = "Missed!";
        if (damageFeedbackIcon) damageFeedbackIcon.sprite = missFeedbackIconSprite;
        animator.Play("ShowFeedback");
    }

    public void UpdateEffects( Unit unit )
    {
        // Clears and then rebuilds, so after each call the bar matches unit.Effects; Destroy takes
        // effect at the end of the frame, so the old icons remain children until then.
        foreach( Transform child in statusEffectBar.gameObject.transform )
        {
            Destroy( child.gameObject );
        }

        foreach( StatusEffect effect in unit.Effects )
        {
            GameObject effectObj = Instantiate( statusEffectPrefab, statusEffectBar.gameObject.transform );

            effectObj.GetComponent<RectTransform>().sizeDelta = new Vector2( 0.33f, 0.33f );
            // The true argument includes inactive children, so an icon image that starts hidden
            // still gets its sprite.
            effectObj.GetComponentInChildren<Image>(true).sprite = effect.Sprite;
            effectObj.GetComponent<Tooltip>().Setup( effect.EffectName, effect.Description );
        }
    }

    public void SetCoopIcon( bool show ) => coopIcon?.gameObject?.SetActive( show );

    internal void SetDownIcon(bool show) => downIcon?.gameObject?.SetActive(show);
}
