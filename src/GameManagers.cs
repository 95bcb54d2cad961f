/*
 * Keeps one persistent root object that builds and parents the game's managers: the GUI, scene,
 * resources and social managers, plus a PersistentObject holder for extra components. The static
 * Instance getter creates the root on first use and runs InitManagers. Awake lets the newest root
 * replace an older one, and Start marks the root to survive scene loads. Once the application
 * quits, Instance stops creating roots and returns null.
 */
using UnityEngine;
using Sydaza;

public class GameManagers : MonoBehaviour {

	private static GameManagers instance = null;
	/// <summary>
	/// Set in OnApplicationQuit so the getter does not rebuild managers while Unity is tearing
	/// objects down.
	/// </summary>
	private static bool applicationQuit = false;
	
	[HideInInspector]
	[SerializeField]
    private GameObject persistentObject;

	public static GameManagers Instance{
		get{
			if(applicationQuit){
				Debug.Log("Application is going to exit. A new Instance of GameManager will not be re-created again!!");
				return null;
			}
			
			if(instance == null){
				// Every GameManagers already in the scene is destroyed before a fresh root is
				// built. AddComponent runs Awake at once, which only records the field, so
				// InitManagers is called here.
				GameManagers[] objs = FindObjectsOfType(typeof(GameManagers)) as GameManagers[];
				foreach(var o in objs){
					Destroy(o.gameObject);
				}
				
				//Root Object
				GameObject go = new GameObject(typeof(GameManagers).ToString());
				instance = go.AddComponent<GameManagers>();
				
				instance.InitManagers();
			}
			return instance;
		}
	}
	
	public static bool CheckInitialized(){
		// The field is read before the getter, which may create a manager. Outside shutdown, true
		// means one already existed and false means this call just built it.
		GameManagers gMrg = instance;
		return gMrg == Instance;
	}
	
	public T AddPersistentObject<T>() where T : MonoBehaviour
	{
		// Searches PersistentObject and its active descendants. A new child is created only when
		// no T is found, so repeated calls return the same component. InitManagers must have run
		// first.
		T comp = persistentObject.GetComponentInChildren<T>();
		if(comp == null){
			GameObject go = new GameObject(typeof(T).Name);
			go.transform.parent = persistentObject.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			comp = go.AddComponent<T>();
		}
		
		return comp;
	}
	
	public Component AddPersistentObject(string component)
	{
		Component comp = null;
		Transform myTransform = persistentObject.transform;
		// Unlike the generic overload, this checks only direct children of PersistentObject,
		// looking components up by name.
		for(int i = 0, imax = myTransform.childCount; i < imax; i ++){
			Transform childTrans = myTransform.GetChild(i);
			comp = childTrans.GetComponent(component);
			if(comp != null){
				break;
			}
		}
		if(comp == null){
			GameObject go = new GameObject(component);
			go.transform.parent = persistentObject.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			comp = go.AddComponent(component);
		}
		
		return comp;
	}
	
	void Awake()
	{
		// True only when a different root is already registered. That root is destroyed and this
		// one rebuilds the managers under itself.
		bool needInit = (instance != null && instance != this);
		if(needInit){
			Debug.LogWarning("An instance of GameManagers is already created! Destroy now!! ");
			DestroyImmediate(instance.gameObject);
		}
		instance = this;
		//Need reinit, if load scene before awake
		if(needInit) { instance.InitManagers(); }
	}
	
	void Start () {
		DontDestroyOnLoad(gameObject);
	}
	
	void InitManagers()
	{
		// Each manager becomes a child of this root, so it shares the root's survival across scene
		// loads once Start has run.
		GUIManager gMgr = GUIManager.Create();
		gMgr.transform.parent = transform;
		gMgr.transform.localPosition = Vector3.zero;
		gMgr.transform.localScale = Vector3.one;
		
		SceneManager sceneMgr = SceneManager.Create();
		sceneMgr.transform.parent = transform;
		sceneMgr.transform.localPosition = Vector3.zero;
		sceneMgr.transform.localScale = Vector3.one;
		
		persistentObject = new GameObject("PersistentObject");
		persistentObject.transform.parent = transform;
		persistentObject.transform.localPosition = Vector3.zero;
		persistentObject.transform.localScale = Vector3.one;
		
		ResourcesManager resMgr = ResourcesManager.Create();
		resMgr.transform.parent = transform;
		resMgr.transform.localPosition = Vector3.zero;
		resMgr.transform.localScale = Vector3.one;
		
		SocialManager socialMgr = SocialManager.Create();
		socialMgr.transform.parent = transform;
		socialMgr.transform.localPosition = Vector3.zero;
		socialMgr.transform.localScale = Vector3.one;
	}
	
	void OnApplicationQuit()
	{
		// From here on, Instance returns null instead of creating a new root.
		applicationQuit = true;
	}
}
