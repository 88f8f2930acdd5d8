using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Brightness flash of a star's image: ResetBrightnessAnimation sets it to brightColor, and it
/// fades back to the colour it had at Awake over fadeDuration seconds.
/// </summary>
public class DynamicMaterialAnimator : MonoBehaviour {

    public Image image;

    public Color brightColor = Color.white;

    public float fadeDuration = 0.5f;

    private Color m_NormalColor;

    /// <summary>
    /// Seconds since the flash started; at fadeDuration or more the image shows its normal colour.
    /// </summary>
    private float m_FadeTime;

#region Unity_Events

    void Awake () {
        m_NormalColor = image.color;
        m_FadeTime = fadeDuration;
    }

#endregion

    public void ResetBrightnessAnimation()
    {
        m_FadeTime = 0;
        image.color = brightColor;
    }

#region Update

    void Update () {
        if (m_FadeTime >= fadeDuration)
        {
            return;
        }

        m_FadeTime += Time.deltaTime;
        image.color = Color.Lerp(brightColor, m_NormalColor, Mathf.Clamp01(m_FadeTime / fadeDuration));
    }

#endregion
}
