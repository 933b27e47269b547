/*
 * Drives a vertical ladder of enemy profile entries (the "petals") that are children of this
 * RectTransform. AddEnemy builds one entry per enemy, and LayoutImages stacks the entries downward
 * from the starting position. ScrollToIndex sets a target, and Update eases a scroll value toward
 * it each frame, moving the container and enlarging entries near the start height. Distances use
 * ladder units: one entry is spacing units apart, and m_fScreenComp converts units to pixels. An
 * entry's "Open" animator bool closes when a scroll begins and opens when the scroll arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class TournamentLadder : MonoBehaviour{
	
	public int EnemyIndex = 0;
	
    /// <summary>
    /// Index of the entry currently selected, which is also the child that ActivateImage animates.
    /// </summary>
    int m_iIndex = 0;
    bool m_bNeedScroll;
	Vector3 m_vInitialPos;
	/// <summary>
	/// Target and current scroll positions in ladder units; entry i reaches the start height when
	/// m_fScrollAccum equals spacing * i.
	/// </summary>
	float m_fScrollTarget = 0;
    float m_fScrollAccum = 0;
    const float FASTSCROLL = 10.0f;
    const float SLOWSCROLL = 2.5f;
    const float SCALERANGE = 2.0f;
	public float spacing = 2.2f;
	
	float m_fScrollRate = 3.0f;
	float m_fScreenComp = 1.0f;

	public Sprite trophyImage;
	public Vector3 trophyScale;
	public Vector3 trophyOffset;

	int enemyCount;

	public GameObject ProfilePrefab;
	
    private void Start()
    {
		// Pixels per ladder unit, scaled against a 768-pixel reference height; at 1080 pixels this
		// is 140.625, so one entry (2.2 units) is about 309 pixels.
		float scale = Screen.height / 768.0f;
		m_fScreenComp = 100.0f * scale;
		
		m_vInitialPos = GetComponent<RectTransform>().position;
        LayoutImages();

		// On Windows XP with simplified or traditional Chinese selected, every Text under the
		// ladder switches to the "simhei" font loaded from Resources.
		if(SystemInfo.operatingSystem.Contains("XP")){	// check for windows XP
			if((Singleton<LocalizationManager>.Instance.GetLanguage() == LocalizationManager.LANGUAGE.zhs) ||
			   (Singleton<LocalizationManager>.Instance.GetLanguage() == LocalizationManager.LANGUAGE.zht)){
				List<Text> texts = new List<Text>();
				Utilities.FindNodes<Text>(gameObject.transform,texts);
				foreach(Text t in texts){
					t.font = (Font)Resources.Load("simhei");
				}
			}
		}
    }
	
	/// <summary>
	/// Every child must have an Animator, because each one has its "Open" bool cleared here.
	/// </summary>
	public void Reset(){
		
		GetComponent<RectTransform>().position = m_vInitialPos;
		m_iIndex = 0;
		m_fScrollAccum = 0;
		m_fScrollTarget =0;

		m_fScrollRate = 3;
		foreach (Transform petal in transform){
			Animator anim = petal.GetComponent<Animator>();
			anim.SetBool("Open", false);
		}
	}

	public void AddEnemy(TournamentModeManager.EnemyInfo info){
		enemyCount++;
		// The entry takes the localised enemy name, and any child Text named "Text" shows that
		// name.
		GameObject nextEnemyProfileGameObject = GameObject.Instantiate(ProfilePrefab);
		nextEnemyProfileGameObject.name = Singleton<LocalizationManager>.Instance.GetValue(info.enemyName);
		Transform profileTransform = nextEnemyProfileGameObject.transform.Find("Profile");
		profileTransform.GetComponent<Image>().sprite = info.enemyImage;
		Text[] nameTexts = nextEnemyProfileGameObject.GetComponentsInChildren<Text>();
		foreach(Text tmpText in nameTexts){
			if(tmpText.name == "Text"){
				tmpText.text = nextEnemyProfileGameObject.name;
				
			}
		}
		nextEnemyProfileGameObject.transform.SetParent(gameObject.transform);
		// Enemies that have a trophy get an extra image child. It takes the trophy colour, sits at
		// trophyOffset from the entry and is placed third among the entry's children.
		if(info.trophy != TournamentModeManager.eTrophyColor.NONE){
		GameObject trophyGO = new GameObject();
			trophyGO.AddComponent<Image>();
			trophyGO.GetComponent<Image>().sprite = trophyImage;
			trophyGO.transform.localScale = trophyScale;
			trophyGO.GetComponent<Image>().color = TournamentModeManager.GetTrophyColor(info.trophy);
			trophyGO.name = "trophy";
			trophyGO.transform.position = nextEnemyProfileGameObject.transform.position + trophyOffset;
			trophyGO.transform.SetParent(nextEnemyProfileGameObject.transform);
			trophyGO.transform.SetSiblingIndex(2);
			
		}
	}
	
    public void LayoutImages()
    {
	    // Each child sits spacing * m_fScreenComp pixels below the previous one, so child order
	    // decides ladder order.
	    float offset = 0;
		foreach (Transform petal in transform)
        {
            petal.GetComponent<RectTransform>().position  = new Vector3(m_vInitialPos.x, m_vInitialPos.y + offset, m_vInitialPos.z);
            offset -= spacing * m_fScreenComp;
        }
    }
	
    public void ScrollToIndex(int index)
    {
        // A negative index selects the last enemy added.
        if (index < 0)
            index = enemyCount - 1;

        if (m_iIndex == index)
            return;

        // Runs before m_iIndex changes, so it closes the entry being left.
        ActivateImage(false);
        m_fScrollRate = SLOWSCROLL;
        // Only forward jumps of more than two entries use the fast rate; for example, going from 0
        // to 4 moves at 10 units per second, and any backward move uses 2.5.
        if (index - m_iIndex > 2)
        {
            m_fScrollRate = FASTSCROLL;
        }

        m_iIndex = index;
        m_bNeedScroll = true;
        m_fScrollTarget = spacing * m_iIndex;
    }

    public bool Scrolling()
    {
        return m_bNeedScroll;
    }

    public void ActivateImage(bool active)
    {
        Animator anim = transform.GetChild(m_iIndex).GetComponent<Animator>();
        anim.SetBool("Open", active);

    }

    public float ScrollTime()
    {
        // Always divides by the fast rate, whatever rate the scroll actually uses; for example,
        // 8.8 units away gives 0.88 seconds.
        return Mathf.Abs(m_fScrollAccum- m_fScrollTarget) / FASTSCROLL;
    }

    void Update()
    {
        // The scroll value moves toward the target by rate * deltaTime. The scroll ends on the
        // frame it reaches or passes the target, and that frame opens the selected entry.
        if (m_fScrollAccum < m_fScrollTarget && m_bNeedScroll)
        {
            m_fScrollAccum += Time.deltaTime * m_fScrollRate;
            if (m_fScrollAccum >= m_fScrollTarget)
            {
                m_bNeedScroll = false;
                ActivateImage(true);
            }
        }
        else if (m_fScrollAccum > m_fScrollTarget && m_bNeedScroll)
        {
            m_fScrollAccum -= Time.deltaTime * m_fScrollRate;
            if (m_fScrollAccum <= m_fScrollTarget)
            {
                m_bNeedScroll = false;
                ActivateImage(true);
            }
        }


        // Raising the container by the scroll distance brings the selected entry to the start
        // height.
        GetComponent<RectTransform>().position = new Vector3(m_vInitialPos.x, m_vInitialPos.y + m_fScrollAccum*m_fScreenComp, m_vInitialPos.z);
        foreach (Transform petal in transform)
        {
            if(!petal.gameObject.activeSelf)
                continue;
			
			float diff = petal.transform.position.y - m_vInitialPos.y;
			float diffpos = Mathf.Abs(diff);
            // Entries within 2 units of the start height grow linearly from 0.9 to 1.2 at its
            // centre; with m_fScreenComp at 100, an entry 100 pixels away gets (200 - 100) / 200 =
            // 0.5 and scale 1.05.
            if (diffpos < SCALERANGE*m_fScreenComp)
            {
                float scale = ((SCALERANGE*m_fScreenComp - diffpos) / (SCALERANGE*m_fScreenComp));
                petal.transform.localScale = new Vector3(0.9f + scale * 0.3f, 0.9f + scale * 0.3f, 1);
            }
            else
            {
                petal.transform.localScale = new Vector3(0.9f, 0.9f, 1);
            }
			
        }
    }
}
