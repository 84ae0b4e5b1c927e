// Stands in for the match-three kit's MapLocation: one piece of the level map with its level buttons.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A piece of the level map. Its levelConnectors mark, in level order, where its level buttons go;
/// previousLocationConnector and nextLocationConnector are its left and right ends, where the
/// neighbouring pieces join. The LevelMapAssistant creates it and gives it its first level.
/// </summary>
public abstract class MapLocation : MonoBehaviour {

    public LevelMapDisplayer displayer;
    /// <summary>The displayer's list of buttons; created buttons are added to it.</summary>
    public List<LevelButton> buttons;
    /// <summary>The place of this piece on the map, from 0.</summary>
    public int order;
    public Transform previousLocationConnector;
    public Transform nextLocationConnector;
    public List<Transform> levelConnectors = new List<Transform>();
    public LevelButton buttonPrefab;

    public Action<MapLocation> onDestroy;

    /// <summary>The level of the first connector.</summary>
    internal int firstLevel = 1;

    /// <summary>The buttons this location created.</summary>
    internal List<LevelButton> created = new List<LevelButton>();

    public virtual void Start() {
        OnPositionChanged();
    }

    /// <summary>Creates one button per connector with its level, initialized.</summary>
    public virtual void CreateButtons() {
        foreach (LevelButton old in created)
            if (old) {
                buttons.Remove(old);
                Destroy(old.gameObject);
            }
        created.Clear();
        for (int i = 0; i < levelConnectors.Count; i++) {
            LevelButton button = Instantiate(buttonPrefab);
            button.level = firstLevel + i;
            created.Add(button);
            buttons.Add(button);
            OnButtonIsCreated(levelConnectors[i], button);
            button.Initialize();
        }
    }

    /// <summary>Puts the button where its connector is, under this piece.</summary>
    protected virtual void OnButtonIsCreated(Transform connector, LevelButton levelButton) {
        levelButton.transform.SetParent(transform, false);
        levelButton.transform.position = connector.position;
    }

    /// <summary>The button of a level of this piece, or null.</summary>
    public abstract Transform GetLevelButton(int targetLevel);

    /// <summary>Called when the map camera has moved.</summary>
    public virtual void OnPositionChanged() {
    }

    protected void OnDestroy() {
        if (onDestroy != null)
            onDestroy(this);
    }
}
