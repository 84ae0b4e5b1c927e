/*
 * Holds one horizontal map location. CreateButtons first resets the button lists and indexes named
 * referer points, then the base class creates buttons. OnButtonIsCreated registers each
 * HorizontalLevelButton by level, offsets it and hides its connector sprite. The displayer's Move
 * calls OnPositionChanged, which moves up to four parallax layers relative to origins captured on
 * the first refresh. Lookups by level or referer name return null when absent.
 */
using UnityEngine;
using System.Collections.Generic;
using Yurowm.GameCore;

public class HorizontalMapLocation : MapLocation
{
	public GameObject ButtonsJunk;

	public Vector2 ButtonOffset=Vector2.zero;

	public Transform Parallax1;
	public float Parallax1Ratio=0.5f;
	public Transform Parallax2;
	public float Parallax2Ratio=0.5f;
	public Transform Parallax3;
	public float Parallax3Ratio=0.5f;
	public Transform Parallax4;
	public float Parallax4Ratio=0.5f;
	/// <summary>
	/// When true, layer origins are 0; otherwise they are the layers' x at the first refresh.
	/// </summary>
	public bool ParallaxIsAt0=true;

	/// <summary>
	/// Origins are captured once, on the first refresh that has a horizontal displayer, and LoadIt
	/// does not reset them.
	/// </summary>
	bool isParallaxLoaded=false;
	float Parallax0Origin=0;
	float Parallax1Origin=0;
	float Parallax2Origin=0;
	float Parallax3Origin=0;
	float Parallax4Origin=0;

	public GameObject RefererPoints;
	public const string RefererPrefix_MapDialogAtLevel = "dialogue-";

	List<HorizontalLevelButton > levelButtons = new List<HorizontalLevelButton>();
	Dictionary<int, HorizontalLevelButton> levelButtonsByIndex = new Dictionary<int, HorizontalLevelButton>();
	public Dictionary<string, Transform > refererPointsByName = new Dictionary<string, Transform >();

	/// <summary>
	/// If ButtonsJunk exists and old buttons remain, they are moved under it and destroyed with its
	/// other children; otherwise the list is just cleared.
	/// </summary>
	void LoadIt()
	{
		if (ButtonsJunk != null && levelButtons.Count > 0)
		{
			foreach (HorizontalLevelButton item in levelButtons)
			{
				item.transform.SetParent(ButtonsJunk.transform);
			}
			levelButtons.Clear();
			ButtonsJunk.transform.DestroyChilds();
		}
		else
			levelButtons.Clear();

		levelButtonsByIndex.Clear();
		refererPointsByName.Clear();
		if (RefererPoints != null)
		{
			// Includes RefererPoints itself and inactive children; a later duplicate name
			// overwrites an earlier one.
			var childs = RefererPoints.GetComponentsInChildren<Transform>(true);
			foreach (Transform item in childs)
			{
				refererPointsByName[item.name] = item;
			}
			// The container is hidden after indexing, but its transforms stay usable as positions.
			RefererPoints.gameObject.SetActive(false);
		}
	}


	public void RefreshParallax()
	{
		if (displayer == null || !(displayer is HorizontalLevelMapDisplayer))
			return;

		var x = ((HorizontalLevelMapDisplayer)displayer).GetParallaxValue();
		if (!isParallaxLoaded)
		{
			isParallaxLoaded = true;
			Parallax0Origin = transform.position.x;
			if (ParallaxIsAt0)
			{
				if(Parallax1!=null)
					Parallax1Origin = 0;
				if(Parallax2!=null)
					Parallax2Origin = 0;
				if(Parallax3!=null)
					Parallax3Origin = 0;
				if(Parallax4!=null)
					Parallax4Origin = 0;
			}
			else
			{
				if(Parallax1!=null)
					Parallax1Origin = Parallax1.transform.position.x;
				if(Parallax2!=null)
					Parallax2Origin = Parallax2.transform.position.x;
				if(Parallax3!=null)
					Parallax3Origin = Parallax3.transform.position.x;
				if(Parallax4!=null)
					Parallax4Origin = Parallax4.transform.position.x;
			}
		}
		// For example, a parallax value of 10, an origin of 4 and a ratio of 0.5 put the layer at
		// its origin plus 3.
		var dx = x - Parallax0Origin;
		if(Parallax1!=null)
			Parallax1.transform.position = new Vector3( Parallax1Origin + dx * Parallax1Ratio, Parallax1.transform.position.y, Parallax1.transform.position.z);
		if(Parallax2 != null)
			Parallax2.transform.position = new Vector3( Parallax2Origin + dx * Parallax2Ratio, Parallax2.transform.position.y, Parallax2.transform.position.z);
		if(Parallax3 != null)
			Parallax3.transform.position = new Vector3( Parallax3Origin + dx * Parallax3Ratio, Parallax3.transform.position.y, Parallax3.transform.position.z);
		if(Parallax4!=null)
			Parallax4.transform.position = new Vector3( Parallax4Origin + dx * Parallax4Ratio, Parallax4.transform.position.y, Parallax4.transform.position.z);
	}

	public Transform GetRefererPoint(string name)
	{
		Transform ret;
		if(refererPointsByName.TryGetValue(name, out ret))
			return ret;
		return null;
	}

	public HorizontalLevelButton GetRealLevelButton(int targetLevel)
	{
		HorizontalLevelButton ret = null;
		if (!levelButtonsByIndex.TryGetValue(targetLevel, out ret))
			return null;
		return ret;
	}

	public int GetRealLevelButtonCount()
	{
		return levelButtons.Count;
	}
		
	public List<HorizontalLevelButton > GetRealLevelButtons()
	{
		return levelButtons;
	}

	/// <summary>
	/// Returns the first button in creation order that LevelButton reports as current, or null.
	/// </summary>
	public HorizontalLevelButton GetCurrentLevelButton()
	{
		foreach (var levelButton in levelButtons)
		{
			if(LevelButton.IsItCurrentLevel(levelButton.level))
				return levelButton;
		}
		return null;
	}

	/// <summary>
	/// Lowest level among the created buttons, or -1 when there are none.
	/// </summary>
	public int GetFirstLevel() {
		int ret = -1;
		foreach (var levelButton in levelButtons)
		{
			if (ret < 0 || levelButton.level < ret)
				ret = levelButton.level;
		}
		return ret;
	}

	/// <summary>
	/// Highest level among the created buttons, or -1 when there are none.
	/// </summary>
	public int GetLastLevel() {
		int ret = -1;
		foreach (var levelButton in levelButtons)
		{
			if (ret < 0 || levelButton.level > ret)
				ret = levelButton.level;
		}
		return ret;
	}

	public override void CreateButtons()
	{
		LoadIt();
		base.CreateButtons();
	}

	protected override void OnButtonIsCreated (Transform connector, LevelButton levelButton)
	{
		base.OnButtonIsCreated (connector, levelButton);
		if (connector != null)
		{
			SpriteRenderer png = connector.GetComponent<SpriteRenderer>();
			if (png != null)
				png.enabled = false;
		}
		// A repeated level overwrites the dictionary entry but stays twice in the list.
		if (levelButton != null && levelButton as HorizontalLevelButton )
		{
			levelButtons.Add((HorizontalLevelButton)levelButton );
			levelButtonsByIndex[levelButton.level] = (HorizontalLevelButton)levelButton;
			// ButtonOffset is added to the position the base class set, and the scale is reset to
			// one.
			levelButton.transform.localPosition += (Vector3)ButtonOffset ;
			levelButton.transform.localScale = Vector3.one;
		}
	}

	public override Transform GetLevelButton(int targetLevel)
	{
		HorizontalLevelButton ret = null;
		if (!levelButtonsByIndex.TryGetValue(targetLevel, out ret))
			return null;
		return ret.transform;
	}

	public override void OnPositionChanged()
	{
		base.OnPositionChanged();
		RefreshParallax();
	}
}
