/*
 * Localizes the text on its own object by key, choosing a target in Start. NGUI labels or sprites
 * get a UILocalize component given the key; otherwise a GUIText, else a TextMesh, is filled
 * directly from Localizer.Instance.Get. It listens to the localizer's ready and language-change
 * events so direct targets are rewritten, and it unsubscribes on destroy.
 */
using UnityEngine;
using Sydaza;

public class Localized : MonoBehaviour
{
	public string localisationKey;
		
	enum LocalizedTypes
	{
		NGUI,
		UnityGUIText,
		Unity3DText
	}
    
	private UILabel  m_NGUIlabel;
	private UISprite m_NGUISprite;
	private UILocalize m_NGUILoc;

	private GUIText    m_GUIText;
	private TextMesh   m_textMesh;
	
	bool m_started = false;

	LocalizedTypes locType;
	
	void Awake() {
	}
    
	void Init()
	{
		m_NGUIlabel = gameObject.GetComponent<UILabel>();
		m_NGUISprite = gameObject.GetComponent<UISprite>();
		// For NGUI targets the added UILocalize does the updating, and RefreshContent writes
		// nothing in this case.
		if(m_NGUIlabel != null || m_NGUISprite != null){
			m_NGUILoc = gameObject.AddComponent<UILocalize>();
			m_NGUILoc.key = localisationKey;
			locType = LocalizedTypes.NGUI;
		} else {
			m_GUIText = gameObject.GetComponent<GUIText>();
			if(m_GUIText != null){ locType = LocalizedTypes.UnityGUIText; } 
			else {
				m_textMesh = gameObject.GetComponent<TextMesh>();
				locType = LocalizedTypes.Unity3DText;
			}
		}
		if(Localizer.Instance != null)
		{
			Localizer.Instance.OnReady += OnLocalizerReady;
			Localizer.Instance.OnLanguageChanged += OnLanguageChange;
		}
	}
	
	public void OnLocalizerReady(bool success){
		RefreshContent();
	}

	void Start()
	{
		m_started = true;
		Init();
		RefreshContent();
	}
    
	void OnEnable()
	{
	}

	void RefreshContent()
	{
		// Does nothing until Start has run Init, because the targets are only looked up there.
		if(Localizer.Instance == null || !m_started) { return; }
		
		if(locType == LocalizedTypes.Unity3DText)
		{
			m_textMesh.text = Localizer.Instance.Get(localisationKey, null);
		}
		else if(locType == LocalizedTypes.UnityGUIText)
		{
			m_GUIText.text = Localizer.Instance.Get(localisationKey, null); 
		}
	}
    
	public void OnLanguageChange()
	{
		RefreshContent();
	}

	public void OnDestroy()
	{
		if(Localizer.Instance != null){
			Localizer.Instance.OnReady -= OnLocalizerReady;
			Localizer.Instance.OnLanguageChanged -= OnLanguageChange;
		}
	}
}
