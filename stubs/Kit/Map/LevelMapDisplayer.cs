// Stands in for the match-three kit's LevelMapDisplayer: shows the level map through its camera, with drag and inertia.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Shows the level map: its locations under content, seen by mapCamera. A mouse drag moves the
/// map and leaves it gliding with inertion; neighbouring locations are created as they come near
/// the screen (spawnOffset pixels) and removed when far off. The drag runs in LateUpdate, so a
/// subclass may have its own Update. Showing the map (OnEnable), its camera size, the moves and
/// what counts as visible are the game's displayer's.
/// </summary>
public abstract class LevelMapDisplayer : MonoBehaviour {

    static List<LevelMapDisplayer> all = new List<LevelMapDisplayer>();

    /// <summary>A program start (PlayerLoop.Reset): no map is shown.</summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics() {
        all.Clear();
    }

    public Camera mapCamera;
    public Transform content;
    public Dictionary<int, MapLocation> locationsList = new Dictionary<int, MapLocation>();
    /// <summary>The level buttons of the map's locations.</summary>
    public List<LevelButton> buttons = new List<LevelButton>();
    public float camSizeMax = 5;
    public float camSizeMin = 3;
    /// <summary>The glide of the map in screen pixels per second.</summary>
    public Vector2 inertion = Vector2.zero;
    /// <summary>How far off the screen, in pixels, a location still counts as visible.</summary>
    public float spawnOffset = 200;

    /// <summary>The part of the glide lost per second.</summary>
    const float inertionLoss = 0.95f;

    bool dragging = false;
    Vector2 lastMouse;
    Vector3 lastCameraPosition;

    /// <summary>Refreshes every map shown.</summary>
    public static void RefreshAll() {
        all.RemoveAll(d => !d);
        foreach (LevelMapDisplayer displayer in all.ToArray())
            if (displayer.enabled && displayer.gameObject.activeInHierarchy)
                displayer.UpdateMap();
    }

    protected virtual void Awake() {
        all.Add(this);
    }

    protected abstract void OnEnable();

    /// <summary>Unsubscribes and removes the locations (the map is built again when enabled).</summary>
    protected virtual void OnDisable() {
        ItemCounter.refresh -= UpdateMap;
        foreach (MapLocation location in locationsList.Values.ToList())
            if (location) {
                location.onDestroy -= OnDestroyLocation;
                location.transform.SetParent(null);
                Destroy(location.gameObject);
            }
        locationsList.Clear();
        buttons.Clear();
        dragging = false;
        inertion = Vector2.zero;
        if (content)
            content.gameObject.SetActive(false);
        if (mapCamera)
            mapCamera.gameObject.SetActive(false);
    }

    protected void OnDestroy() {
        all.Remove(this);
    }

    protected abstract void UpdateMapParameters();

    /// <summary>Moves the map by a screen delta (a world delta when absolute).</summary>
    protected abstract void Move(Vector2 delta, bool absolute = false);

    /// <summary>Creates the locations next to the screen and removes those far off it.</summary>
    protected virtual void UpdateWaypoints() {
        if (locationsList.Count == 0)
            return;
        LevelMapAssistant assistant = LevelMapAssistant.main;

        foreach (MapLocation location in locationsList.Values.ToList()) {
            if (locationsList.Count <= 1)
                break;
            if (IsVisible(location.nextLocationConnector) > 0 || IsVisible(location.previousLocationConnector) < 0)
                RemoveLocation(location);
        }

        // Adds neighbours until the screen (with its margin) is covered.
        bool added = true;
        while (added) {
            added = false;
            MapLocation first = locationsList[locationsList.Keys.Min()];
            if (first.order > 0 && IsVisible(first.previousLocationConnector) <= 0) {
                MapLocation location = AddLocation(assistant.CreateNewLocation(first.order - 1));
                location.transform.position += first.previousLocationConnector.position - location.nextLocationConnector.position;
                location.CreateButtons();
                location.OnPositionChanged();
                added = true;
            }
            MapLocation last = locationsList[locationsList.Keys.Max()];
            if (last.order < assistant.GetLocationCount() - 1 && IsVisible(last.nextLocationConnector) >= 0) {
                MapLocation location = AddLocation(assistant.CreateNewLocation(last.order + 1));
                location.transform.position += last.nextLocationConnector.position - location.previousLocationConnector.position;
                location.CreateButtons();
                location.OnPositionChanged();
                added = true;
            }
        }
    }

    MapLocation AddLocation(MapLocation location) {
        location.onDestroy += OnDestroyLocation;
        location.displayer = this;
        location.buttons = buttons;
        locationsList.Add(location.order, location);
        location.transform.SetParent(content);
        location.transform.localPosition = Vector3.zero;
        location.transform.localScale = Vector3.one;
        return location;
    }

    void RemoveLocation(MapLocation location) {
        location.transform.SetParent(null);
        Destroy(location.gameObject);
        OnDestroyLocation(location);
    }

    /// <summary>Shows the user's progress on the buttons.</summary>
    protected virtual void UpdateMap() {
        foreach (LevelButton button in buttons)
            if (button)
                button.Refresh();
    }

    /// <summary>1 when the object is left of the screen by more than spawnOffset, -1 when right of it, else 0.</summary>
    public abstract int IsVisible(Transform o);

    protected Vector2 WorldToScreenDelta(Vector2 delta) {
        return mapCamera.WorldToScreenPoint(delta) - mapCamera.WorldToScreenPoint(Vector3.zero);
    }

    protected Vector3 ScreenToWorldDelta(Vector2 delta) {
        Vector3 result = mapCamera.ScreenToWorldPoint(delta) - mapCamera.ScreenToWorldPoint(Vector3.zero);
        result.z = 0;
        return result;
    }

    /// <summary>The kit draws the path between the buttons here; the stand-in draws nothing.</summary>
    protected void UpdateLine() {
    }

    /// <summary>Forgets a location that goes, with its buttons.</summary>
    protected void OnDestroyLocation(MapLocation location) {
        location.onDestroy -= OnDestroyLocation;
        MapLocation known;
        if (locationsList.TryGetValue(location.order, out known) && known == location)
            locationsList.Remove(location.order);
        foreach (LevelButton button in location.created)
            buttons.Remove(button);
        buttons.RemoveAll(b => !b);
    }

    /// <summary>Drag and inertia (in LateUpdate: subclasses have their own Update).</summary>
    protected void LateUpdate() {
        if (!mapCamera || !content)
            return;
        Vector2 mouse = Input.mousePosition;
        float deltaTime = Time.unscaledDeltaTime;
        if (Dialogue.IsShowing) {
            dragging = false;
        } else if (Input.GetMouseButtonDown(0)) {
            dragging = true;
            lastMouse = mouse;
            inertion = Vector2.zero;
        } else if (dragging && Input.GetMouseButton(0)) {
            Vector2 delta = mouse - lastMouse;
            lastMouse = mouse;
            if (delta != Vector2.zero) {
                if (deltaTime > 0)
                    inertion = delta / deltaTime;
                Move(delta);
            }
        } else {
            dragging = false;
            if (inertion.magnitude > 1f) {
                Move(inertion * deltaTime);
                inertion *= (float) System.Math.Pow(1 - inertionLoss, deltaTime);
            } else
                inertion = Vector2.zero;
        }
        if (mapCamera.transform.position != lastCameraPosition) {
            lastCameraPosition = mapCamera.transform.position;
            UpdateWaypoints();
        }
    }
}
