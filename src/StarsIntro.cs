/*
 * Flies a star from its resting place to the matching CentralHexagon.imprisonedStars slot, then
 * hides it. ResetAnimation shows it again at that place for the next run.
 */
using DG.Tweening;
using UnityEngine;

public class StarsIntro : MonoBehaviour {

    public DynamicMaterialAnimator _DynamicMaterial;

    public GameObject _Particle;

    public int StarIntex;

    /// <summary>
    /// An x of 100000 marks that the resting position has not been recorded yet; Show records it on
    /// first use.
    /// </summary>
    private Vector3 m_DefaultPosition = new Vector3(100000f, 0f, 0f);

    public bool Showed;

#region Unity_Events

	void Start () {
	    
	}
	
	

#endregion

    public void ResetAnimation()
    {
        // Killing tweens first stops a running Show from overriding the reset scale or position.
        transform.DOKill();

        gameObject.SetActive(true);
        transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        if (m_DefaultPosition.x != 100000f)
        {
            this.gameObject.transform.position = m_DefaultPosition;
        }

        Showed = false;
    }

    public void Show(bool fastMode = false)
    {
        Showed = true;

        // fastMode scales only the grow time and the delay: 0.7 s becomes 0.49 s and 0.4 s becomes
        // 0.28 s, while the 1.1 s move stays the same.
        float prc = fastMode ? 0.7f : 1f;

        if (m_DefaultPosition.x == 100000f)
        {
            m_DefaultPosition = this.transform.position;
        }

        transform.DOScale(1.5f, 0.7f * prc).SetLoops(2, LoopType.Yoyo);
        transform.DOMove(BubbleReaper.CentralHexagon.Instance.imprisonedStars[StarIntex].transform.position, 1.1f)
            .SetDelay(0.4f*prc)
            .OnStart(() =>
            {
                this.gameObject.transform.position = m_DefaultPosition;
                _Particle.SetActive(false);
                _DynamicMaterial.ResetBrightnessAnimation();
                _Particle.SetActive(true);
            })
            .OnComplete(() =>
            {
                this.gameObject.SetActive(false);
            });
    }

#region Update

	void Update () {
        
	}

#endregion
}
