/*
 * Drives a horizontally scrolling level map. OnEnable builds the location for the selected or
 * current level and points the camera at its button, or at a dialogue point. It then starts a
 * coroutine that may show that level's map dialogue and records in the saved profile that the
 * dialogue was played. Move pans the camera, keeps it between the outer connectors of the first
 * and last locations, and tells each HorizontalMapLocation to update its parallax. Two static
 * counters, one for smooth camera moves and one for dialogues, hold back autoplayer clicks and
 * panel toggling while either is running.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Yurowm.GameCore;
using System.Collections.Generic;
using Union.Common;
using System.Linq;

public class HorizontalLevelMapDisplayer : LevelMapDisplayer, IAutoplayerButton
{
	public GameObject StaticLayer;
	public float Parallax0;
	public CPanel UIPanel;
	public Button FinalButton;

	public float LevelDistanceToCentre = 0.5f;
	public float LevelMoveToCentreTimePerUnit = 0.5f;
	public float LevelMoveToCentreTimeMin = 0.5f;

	public int FinalLevelIndex = -1;

	private CPanel panel;

	/// <summary>
	/// Cooldown in seconds. It is set to 0.5 after a selection and on enable, counted down to zero
	/// in Update, and blocks SelectLevel while it is positive.
	/// </summary>
	private float SelectLevelTimer=0; //防止快速点击关卡

	/// <summary>
	/// Static, so every displayer instance shares these; OnDisable resets both to zero.
	/// </summary>
	static int playingSmoothMoving = 0;     //关卡移动动画
	static int playingDialogueCounter = 0;  //各类型引导的开关

	/// <summary>
	/// True while any smooth move or map dialogue is running.
	/// </summary>
	public static bool IsPlayingAnimations
	{
		get {
			return (playingDialogueCounter > 0 || playingSmoothMoving > 0);
		}
	}

	/// <summary>
	/// Parallax0 plus the camera's x, or plus this transform's x when there is no map camera.
	/// HorizontalMapLocation measures layer offsets from this value.
	/// </summary>
	public float GetParallaxValue()
	{
		return Parallax0 + (mapCamera != null ? mapCamera.transform.position.x : transform.position.x);
	}

	/// <summary>
	/// A level counts as centred when the camera x is within LevelDistanceToCentre of its button. A
	/// level with no loaded button resolves to the camera position, so it also counts as centred.
	/// </summary>
	public bool IsLevelCentre(int level)
	{
		var pos = GetRefererPos(level);
		return !IsMoveTo(pos, LevelDistanceToCentre);
	}

	public bool IsLevelCentre(HorizontalLevelButton levelButton)
	{
		var pos = GetRefererPos(levelButton);
		return !IsMoveTo(pos, LevelDistanceToCentre);
	}

	/// <summary>
	/// Returns false without moving when the level is already near the camera; otherwise starts a
	/// smooth move and returns true.
	/// </summary>
	public bool StartMoveTo(int level)
	{
		var pos = GetRefererPos(level);
		if (!IsMoveTo(pos, LevelDistanceToCentre))
			return false;
		StartMoveTo(pos, LevelMoveToCentreTimePerUnit, LevelMoveToCentreTimeMin);
		return true;
	}

	/// <summary>
	/// Compares only x: returns true when the camera is at least range away from pos.x.
	/// </summary>
	public bool IsMoveTo(Vector3 pos, float range=0.001f)
	{
		float posx0 = mapCamera.transform.position.x;
		float posx1 = pos.x;
		if (Mathf.Abs(posx0 - posx1) < range)
			return false;
		return true;
	}

	public void StartMoveTo(Vector3 pos, float timePerUnit, float timeMin)
	{
		float posx0 = mapCamera.transform.position.x;
		float posx1 = pos.x;
		var dx = Mathf.Abs(posx0 - posx1);
		var timeAll = Mathf.Min(timeMin, dx * timePerUnit);
		StartCoroutine(SmoothMoveTo(pos, timeAll));
	}

	public IEnumerator SmoothMoveTo(Vector3 pos, float timeAll)
	{
		// Polls every quarter second until no other smooth move is running, so two moves never
		// drive the camera at once.
		while (true)
		{
			if (playingSmoothMoving == 0)
				break;
			yield return new WaitForSeconds(0.25f);
		}

		float posx0 = mapCamera.transform.position.x;
		float posx1 = pos.x;
		// Already at the target, so the counter is left untouched.
		if (posx0 == posx1)
			yield break;
		// A negative duration falls back to one second.
		if (timeAll < 0)
			timeAll = 1;

		playingSmoothMoving++;
		float time0 = Time.time;
		while (true)
		{
			// Each step aims at an absolute x and takes the delta from the current camera x. If
			// Move clamps a step, the next step still aims at the right place.
			float ratio = Toolkit.GetSmoothRatio((Time.time - time0) / timeAll);
			if (ratio >= 1)
			{
				// Move subtracts the converted delta from the camera position. Vector2.left times
				// the remaining distance therefore shifts the camera right by that distance,
				// unless the edge clamp stops it first.
				Move(Vector2.left * (posx1 - mapCamera.transform.position.x), true);
				break;
			}
			// For example, going from x 0 to 10 at ratio 0.3, the camera aims for x 3.
			float posx = (posx1 - posx0) * ratio + posx0;
			Move(Vector2.left * (posx - mapCamera.transform.position.x), true);
			yield return new WaitForEndOfFrame();
		}
		playingSmoothMoving--;
	}

	/// <summary>
	/// Returns the first loaded horizontal location's button for that level, or null when no loaded
	/// location has it.
	/// </summary>
	public HorizontalLevelButton GetLevelButton(int levelIndex)
	{
		foreach (KeyValuePair<int, MapLocation> iter in locationsList)
		{
			if (!(iter.Value is HorizontalMapLocation) )
				continue;
			var location = (HorizontalMapLocation )iter.Value;
			if (location == null)
				continue;
			var levelButton = location.GetRealLevelButton(levelIndex);
			if (levelButton != null)
				return levelButton;
		}
		return null;
	}

	/// <summary>
	/// Ignored while a dialogue is showing or the cooldown runs. Clears the level's played-dialogue
	/// flag and saves the profile before loading the design and starting the session.
	/// </summary>
	public void SelectLevel(int levelIndex)	//当前关，外部调用
	{
		if (Dialogue.IsShowing || SelectLevelTimer > 0)
			return;

		CurrentUser.main.UpdateLevelStatistic(levelIndex, (User.LevelStatistic s) => {
			s.levelDialogIsPlayed = false;
		} );
		UserUtils.WriteProfileOnDevice(CurrentUser.main);

		LevelAssistant.SelectDesignWithLoadOnly(levelIndex);
		MonoBehaviourAssistant<SessionAssistant>.main.StartSession(LevelDesign.selected);
		SelectLevelTimer = 0.5f;
	}

	/// <summary>
	/// True only for unlocked levels from 1 upward whose statistic is missing or does not yet mark
	/// the map dialogue as played.
	/// </summary>
	bool IsLevelUnlockedButMapDialogNotPresented(int levelIndex)
	{
		if (LevelButton.IsLocked(levelIndex))
			return false;

		if (levelIndex < 1)
			return false;
		User.LevelStatistic stat = CurrentUser.main.GetLevelStatistic(levelIndex);
		if (stat != null && stat.mapDialogIsPlayed)
			return false;

		return true;
	}

	/// <summary>
	/// Returns the lowest level below the highest design number that still owes its map dialogue,
	/// or -1 when there is none.
	/// </summary>
	int GetNextLevelIndexWithUnlockedButMapDialogueNotPresented()
	{
		int maxLevel = MonoBehaviourAssistant<LevelAssistant>.main.designs.Max(d => d.number);
		for (int i = 1; i < maxLevel; i++)
		{
			if(IsLevelUnlockedButMapDialogNotPresented(i))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Caches whether a level's loaded design has a map dialogue, so each found design is loaded
	/// only once for this check; Awake clears it.
	/// </summary>
	Dictionary<int , bool > levelHasMapDialogByLevel = new Dictionary<int, bool>();
	/// <summary>
	/// With isPresentableAsNewOne, locked or already-presented levels return false before the cache
	/// is read. A missing design returns false and is not cached.
	/// </summary>
	bool IsMapDialogueActionOnLevel(int levelIndex, bool isPresentableAsNewOne=false)
	{
		if (isPresentableAsNewOne && !IsLevelUnlockedButMapDialogNotPresented(levelIndex))
			return false;

		bool ret;
		if (levelHasMapDialogByLevel.TryGetValue(levelIndex, out ret))
			return ret;
		var design = MonoBehaviourAssistant<LevelAssistant>.main.GetDesign(levelIndex);
		if (design == null)
			return false;

		design = design.Load();
		ret = design.isMapDialog;
		levelHasMapDialogByLevel[levelIndex] = ret;
		return ret;
	}
		
	void ShowDialogueAndThePanel(int levelIndex)
	{
		StartCoroutine(ShowMapDialogOnLevel(levelIndex));
	}

	/// <summary>
	/// Hides the panel, then waits for animations to stop before deciding. The dialogue counter
	/// stays raised for the rest of the sequence. The inner loop runs at most once and uses break
	/// to leave early at each missing piece. Whether or not a dialogue appeared, the level is then
	/// marked presented, the profile saved and the panel shown again.
	/// </summary>
	IEnumerator ShowMapDialogOnLevel(int levelIndex)
	{
		if (UIPanel != null)
			UIPanel.SetVisible(false, true);

		bool isMapDialogOnLevel = false;
		while (true)
		{
			// Checked again every quarter second until nothing is animating.
			if (IsPlayingAnimations)
				yield return new WaitForSeconds(0.25f);
			else
			{
				isMapDialogOnLevel = IsMapDialogueActionOnLevel(levelIndex, true);
				break;
			}
		}
		playingDialogueCounter++;

		while (true)
		{
			if (!isMapDialogOnLevel)
				break;
			var level = MonoBehaviourAssistant<LevelAssistant>.main.GetDesign(levelIndex);
			if (level == null)
				break;
			level = level.Load();
				
			// Only the first extension whose prefab is a MapDialogue is used.
			var extensionInfo = level.extensions.FirstOrDefault(e => e.prefab is MapDialogue);
			if (extensionInfo == null)
				break;

			var dialog = (MapDialogue)Content.Emit<ILevelExtension>(extensionInfo.prefab);
			if (dialog == null)
				break;

			dialog.info = extensionInfo;
			dialog.Setup(extensionInfo);
			dialog.SetMapDisplayer(this);

			if (UIPanel != null)
				UIPanel.SetVisible(false, false);
			
			// Waits for the dialogue's Showing coroutine to finish before the level is marked
			// presented.
			yield return dialog.Showing();
			break;
		}
		CurrentUser.main.UpdateLevelStatistic(levelIndex, (User.LevelStatistic s) => {
			s.mapDialogIsPlayed = true;
		} );
		UserUtils.WriteProfileOnDevice(CurrentUser.main);

		if (UIPanel != null)
			UIPanel.SetVisible(true, false);

		playingDialogueCounter--;
	}

	/// <summary>
	/// Makes sure content carries a HorizontalLevelMapContent that points back here, and moves
	/// StaticLayer under content.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake ();

		levelHasMapDialogByLevel.Clear();
		if (content != null)
		{
			var contentX = content.AddOneComponent<HorizontalLevelMapContent>();
			contentX.Displayer = this;
			if (StaticLayer != null)
				StaticLayer.transform.SetParentAndReset(content.transform);
		}
	}

	protected override void UpdateMapParameters ()
	{
		// Maximum orthographic size is half of mapSize divided by 100. For example, mapSize 1000
		// gives 5, and the minimum is then 3.5, or the maximum when that is smaller.
		camSizeMax = (0.5f * MonoBehaviourAssistant<LevelMapAssistant>.main.mapSize / 100f);
		camSizeMin = Mathf.Min(3.5f, camSizeMax);
		mapCamera.orthographicSize = camSizeMax;
		if (StaticLayer != null)
			StaticLayer.transform.position = new Vector3(mapCamera.transform.position.x, mapCamera.transform.position.y, StaticLayer.transform.position.z);
	}

	/// <summary>
	/// delta is in screen pixels unless absolute is set, in which case a world delta is converted
	/// first. A zero delta changes nothing and skips the parallax refresh.
	/// </summary>
	protected override void Move (Vector2 delta, bool absolute = false)
	{
		if (absolute)
			delta = WorldToScreenDelta(delta);

		if (delta == Vector2.zero)
			return;
				
		if (locationsList.ContainsKey(0))
		{
			var x0 = mapCamera.WorldToScreenPoint(locationsList[0].previousLocationConnector.transform.position).x;
			// Stops the first location's left connector from passing the left screen edge. For
			// example, a connector at x -50 with delta 80 would reach 30, so delta becomes 50 and
			// inertia is dropped.
			if (x0 + delta.x >= 0)
			{
				inertion = Vector2.zero;
				delta.x = -x0;
			}
		}
			
		if (locationsList.ContainsKey(MonoBehaviourAssistant<LevelMapAssistant>.main.GetLocationCount() - 1))
		{
			var x1 = mapCamera.WorldToScreenPoint(locationsList[MonoBehaviourAssistant<LevelMapAssistant>.main.GetLocationCount() - 1].nextLocationConnector.transform.position).x;
			// Same clamp on the right: the last location's right connector may not move inside the
			// right screen edge.
			if (x1 + delta.x <= Screen.width)
			{
				inertion = Vector2.zero;
				delta.x = Screen.width - x1;
			}
		}

		var newpos = mapCamera.transform.position;
		// Vertical freedom is zero at the maximum camera size and grows as the camera zooms in.
		// For example, max 5, size 3.5 and mapSize 1000 give 1.5 * 1000 / 1000 = 1.5.
		var range = (camSizeMax - mapCamera.orthographicSize)  * MonoBehaviourAssistant<LevelMapAssistant>.main.mapSize / (200 * camSizeMax);
		newpos -= ScreenToWorldDelta(delta);
		newpos.y = Mathf.Clamp(newpos.y, -range, range);
		mapCamera.transform.position = newpos;

		if (StaticLayer != null)
			StaticLayer.transform.position = new Vector3(mapCamera.transform.position.x, mapCamera.transform.position.y, StaticLayer.transform.position.z);

		// Each horizontal location moves its parallax layers after the camera has moved.
		foreach (KeyValuePair<int, MapLocation> iter in locationsList)
		{
			if (!(iter.Value is HorizontalMapLocation) )
				continue;
			var location = (HorizontalMapLocation )iter.Value;
			location.OnPositionChanged();
		}
	}

	/// <summary>
	/// Returns 1 when the object is more than spawnOffset pixels left of the screen, -1 when it is
	/// at least spawnOffset past the right edge, and 0 otherwise.
	/// </summary>
	public override int IsVisible(Transform o)
	{
		float dx = mapCamera.WorldToScreenPoint(o.position).x;
		if (dx < -spawnOffset)
			return 1;
		else if (dx >= Screen.width + spawnOffset)
			return -1;
		else
			return 0;
	}

	protected override void OnEnable()
	{
		ItemCounter.refresh += UpdateMap;

		content.gameObject.SetActive(true);
		mapCamera.gameObject.SetActive(true);

		UpdateMapParameters();
		int levelIndex = 1;
		// Builds a location only when content holds none yet, meaning it is empty or holds only
		// StaticLayer.
		if (content.childCount == 0 || (content.childCount==1 && StaticLayer != null))
		{
			if (LevelDesign.selected != null)
				levelIndex = LevelDesign.selected.number;
			else
				levelIndex = CurrentUser.main.level;

			// 如果等级小于下一级未被引导，则引导的未打开的那一级
			int levelToCheck = GetNextLevelIndexWithUnlockedButMapDialogueNotPresented();
			// A level that still owes its map dialogue takes over when the chosen level is not
			// positive or lies within one level of it.
			if (levelToCheck >= 0)
				if (levelIndex <= 0 || (levelToCheck >= levelIndex - 1 && levelToCheck <= levelIndex + 1))
					levelIndex = levelToCheck;	// 4级进5级的玩家将来到5级位置的地图上

			int maxLevel = MonoBehaviourAssistant<LevelAssistant>.main.designs.Max(d => d.number);
			levelIndex = Mathf.Min(levelIndex, maxLevel);

			MapLocation location = MonoBehaviourAssistant<LevelMapAssistant>.main.CreateNewLocationByLevelNumber(levelIndex);
			location.onDestroy += OnDestroyLocation;

			location.displayer = this;
			location.buttons = buttons;
			locationsList.Add(location.order, location);
			Transform locationTransform = location.transform;
			locationTransform.parent = content;
			locationTransform.localPosition = Vector3.zero;
			locationTransform.localScale = Vector3.one;

			var newpos = mapCamera.transform.position;
			// Centres on the midpoint of the location's connectors first; the Move below then
			// shifts the camera to the button or dialogue point.
			newpos.x = (location.nextLocationConnector.position.x + location.previousLocationConnector.position.x) / 2;
			mapCamera.transform.position = newpos;

			// 创造按键群
			location.CreateButtons();

			// 根据关卡按键，计算地图可见位置
			var posnew = location.GetLevelButton(levelIndex).transform.position;
			if (location is HorizontalMapLocation && IsMapDialogueActionOnLevel(levelIndex, true))
			{
				// Dialogue points are found by the prefix plus the level number.
				var dialoguePos = ((HorizontalMapLocation)location).GetRefererPoint(HorizontalMapLocation.RefererPrefix_MapDialogAtLevel + (levelIndex).ToString());
				if (dialoguePos != null)
					posnew = dialoguePos.position;
			}

			Move(Vector3.left * (posnew.x - newpos.x), true);
			UpdateWaypoints();
			UpdateLine();
		}

		bool finalButtonVisible = false;
		// The final button is shown only when FinalLevelIndex is set (0 or more) and that level is
		// unlocked.
		if ((FinalLevelIndex >= 0 && !LevelButton.IsLocked(FinalLevelIndex)))
			finalButtonVisible = true;

		if (FinalButton != null)
			FinalButton.gameObject.SetActive(finalButtonVisible);

		//短暂的等一段时候，防止关卡快速的重复点击
		SelectLevelTimer = 0.5f;

		ALVAVOService.Instance.FlushLevelRuleHelper();

		// Runs on every enable; when no dialogue applies, it still marks the level as presented
		// and shows the panel.
		ShowDialogueAndThePanel(levelIndex);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (UIPanel != null)
		{
			UIPanel.SetVisible(false, true);
			UIPanel.gameObject.SetActive(false);
		}
		// Resets the shared counters, so a coroutine stopped before its decrement cannot leave
		// IsPlayingAnimations stuck true.
		playingSmoothMoving = 0;
		playingDialogueCounter = 0;
	}

	public Vector3 GetRefererPos(HorizontalLevelButton levelButton)
	{
		// A null button resolves to the camera position, which callers read as zero distance.
		if (levelButton == null)
			return mapCamera.transform.position;
		return levelButton.transform.position;
	}

	public Vector3 GetRefererPos(string referer)
	{
		foreach (KeyValuePair<int, MapLocation> iter in locationsList)
		{
			if (!(iter.Value is HorizontalMapLocation) )
				continue;
			var location = (HorizontalMapLocation )iter.Value;
			var pos = location.GetRefererPoint(referer);
			if (pos != null)
				return pos.position;
		}
		return mapCamera.transform.position;
	}

	public Vector3 GetRefererPos(int levelIndex)
	{
		foreach (KeyValuePair<int, MapLocation> iter in locationsList)
		{
			if (!(iter.Value is HorizontalMapLocation) )
				continue;
			var location = (HorizontalMapLocation )iter.Value;
			var pos = location.GetLevelButton(levelIndex);
			if (pos != null)
				return pos.position;
		}
		return mapCamera.transform.position;
	}

	public bool IsInteractiveByAutoplayer()
	{
		if (IsPlayingAnimations)
			return false;
		return true;
	}

	/// <summary>
	/// Takes the current level button from the first horizontal location that has one. In roughly
	/// 80 of 100 draws it clicks that button if it is unlocked; otherwise it tries a random nearby
	/// level.
	/// </summary>
	public void ClickByAutoplayer()
	{
		// get current level button
		HorizontalLevelButton levelButtonToShow = null;
		foreach (KeyValuePair<int, MapLocation> iter in locationsList)
		{
			if (!(iter.Value is HorizontalMapLocation) )
				continue;
			var location = (HorizontalMapLocation)iter.Value;
			HorizontalLevelButton levelButton = location.GetCurrentLevelButton();
			if (levelButton != null)
			{
				levelButtonToShow = levelButton;
				break;
			}
		}
		
		// 80% do the next level
		float randTemp = ALVAVOService.RandomRange (100f);
		if (randTemp < 80 && levelButtonToShow != null && !LevelButton.IsLocked(levelButtonToShow.level))
		{
			levelButtonToShow.OnClick();
			return;
		}

		// 20% do a nearby level randomly
		int levelIndex = levelButtonToShow != null ? (levelButtonToShow.level - 5) : 0;
		levelIndex = ALVAVOService.RandomRange (levelIndex, levelIndex + 9);
		if (!LevelButton.IsLocked(levelIndex))
		{
			HorizontalLevelButton levelButton = null;
			foreach (KeyValuePair<int, MapLocation> iter in locationsList)
			{
				if (!(iter.Value is HorizontalMapLocation) )
					continue;
				var location = (HorizontalMapLocation)iter.Value;
				levelButton = location.GetRealLevelButton(levelIndex);
				if (levelButton != null)
				{
					levelButton.OnClick();
					break;
				}
			}
		}
	}

	/// <summary>
	/// The panel follows the current UI page and is shown only on pages named LevelList-something.
	/// It is toggled only while no map animation, dialogue or panel animation runs.
	/// </summary>
	public virtual void Update()
	{
		if (UIPanel != null && !IsPlayingAnimations && !Dialogue.IsShowing && CPanel.uiAnimation <= 0)
		{
			bool visible = MonoBehaviourAssistant<UIAssistant>.main.GetCurrentPage().name.StartsWith("LevelList");
			if (!visible && UIPanel.gameObject.activeSelf)
				UIPanel.SetVisible(false);
			if (visible && !UIPanel.gameObject.activeSelf)
				UIPanel.SetVisible(true);
		}

		if (SelectLevelTimer > 0)
		{
			SelectLevelTimer -= Time.deltaTime;
			if (SelectLevelTimer <= 0)
				SelectLevelTimer = 0;
		}
	}
}
