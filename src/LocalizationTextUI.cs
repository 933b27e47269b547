/*
 * Replaces a UI Text's content with the localized string for textKey, on Awake and whenever
 * ForceUpdate is called again.
 */
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class LocalizationTextUI : MonoBehaviour
{
    public bool ignoreLocalization;
    public string textKey;
    public Text textComponent;

    void Awake()
    {
        ForceUpdate();
    }

    /// <summary>
    /// Falls back to a Text on the same object if none is assigned. The existing text is kept when
    /// localization is ignored, the key is empty, the manager is missing or the lookup returns
    /// nothing.
    /// </summary>
    public void ForceUpdate()
    {
        if(textComponent == null)
        {
            textComponent = GetComponent<Text>();
        }

        if (LocalizationManager.Instance && !ignoreLocalization && !string.IsNullOrEmpty(textKey) && textComponent != null)
        {
            string localText = LocalizationManager.Instance.GetValue(textKey);
            if (!string.IsNullOrEmpty(localText))
            {
                textComponent.text = localText;
            }
        }
    }
}
