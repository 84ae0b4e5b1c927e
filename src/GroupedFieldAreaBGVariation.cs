/*
 * Marks one width variant of a field background, sized by FieldBGWidthMax.
 */
using UnityEngine;
using Yurowm.GameCore;

public class GroupedFieldAreaBGVariation : MonoBehaviour
{
  public float FieldBGWidthMax = 1600;
}
