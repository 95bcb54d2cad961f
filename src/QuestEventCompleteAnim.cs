/*
 * Builds a quest-completion animation screen: a loader supplies its prefab, and Setup fills its
 * textures for one event package. Every texture path includes the package number, so all art comes
 * from one folder. Most textures arrive through callbacks and may appear after Setup returns.
 */
using System;
using System.Collections.Generic;
using Sydaza;
using UnityEngine;

public class QuestEventCompleteAnimLoader : PrefabLoader
{
	protected override UnityEngine.Object Load()
	{
		return ExtraResourcesLoader.Load("UI/Quest/QuestEventCompleteAnim");
	}
}

public class QuestEventCompleteAnim : GUINode {

	public const string GUIName = "QuestEventCompleteAnim";

	public UITexture MapBG;
	public QuestAnimTrigger trigger;
	public UITexture Compass;
	public UITexture Character;
	public UITexture CharacterRightHand;
	public UITexture CharacterLeftHand;
	public SpriteRenderer Burst;
	public List<UITexture> TextList;

	private List<UITexture> TextListZoom;

	private static UIEventListener.VoidDelegate bcb;

	public void Setup(string title, QuestArea area, int package)
	{
		TextListZoom = TextList;

		var arrayTitle = "COMPLETED".ToCharArray ();
		// Each letter of "COMPLETED" names its own texture, so TextList needs at least nine
		// entries or a callback indexes past its end.
		fillTitle (arrayTitle, package);

		ExtraResourcesLoader.Load("Textures/EventAnimation/" + package + "/compass_rose", (texture) => {
			Compass.mainTexture = (Texture)texture;
		});
		ExtraResourcesLoader.Load("Textures/EventAnimation/" + package + "/character", (texture) => {
			Character.mainTexture = (Texture)texture;
		});
		ExtraResourcesLoader.Load("Textures/EventAnimation/" + package + "/character_hand", (texture) => {
			CharacterRightHand.mainTexture = (Texture)texture;
			CharacterLeftHand.mainTexture = (Texture)texture;
		});
		// The burst sprite is assigned directly from a synchronous load, unlike the callback-based
		// loads above.
		Burst.sprite = ExtraResourcesLoader.Load<Sprite> ("Textures/EventAnimation/" + package + "/edge_gui_burst");

		area.GetAreaBackground(texture => {
			MapBG.mainTexture = texture;
		});
	}

	private void fillTitle(char[] arrayTitle, int package)
	{
		for (var i = 0; i < arrayTitle.Length; ++i) {
			// The copy gives each callback its own index; capturing i would leave every callback
			// seeing 9 once the loop ends.
			var index = i;
			ExtraResourcesLoader.Load("Textures/EventAnimation/" + package + "/" + arrayTitle[i], (texture) => {
				TextList[index].mainTexture = (Texture)texture;
				TextListZoom[index].mainTexture = (Texture)texture;
			});
		}
	}

	void Start()
	{
		if(MapBG != null) {
			CriSoundManager.Instance.Play("home_04_jingle");
			UIEventListener.Get(this.MapBG.gameObject).onClick = delegate(GameObject go) {
			};
		}
	}
}
