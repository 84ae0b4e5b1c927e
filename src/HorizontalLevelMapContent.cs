/*
 * Holds the displayer that HorizontalLevelButton children find by searching their parents.
 */
using UnityEngine;

public class HorizontalLevelMapContent : MonoBehaviour {
    public HorizontalLevelMapDisplayer Displayer { get; set; }
}
