/*
 * Holds one platform's configuration on a Unity component: feature switches, the platforms and
 * partners it applies to, a UI canvas height and a minimum field area.
 */
using UnityEngine;
using Union.Common;
using Yurowm.GameCore;

public class ALVAVOServicePlatform : MonoBehaviour {
	public string Name;
	public bool IsLife;
	public bool IsCoinStore;
	public bool IsFreeCoin;
	public bool IsIAP;
	public bool IsAdverts;
	public bool IsSocials;
	public bool IsRating;
	public bool IsTapping;
	public bool IsExit;
	public bool IsMultiProfiles;
	
	public Union.Common.Globals.Platforms[] Platforms = new Union.Common.Globals.Platforms[0];
	public ALVAVOService.Partners[] Partners = new ALVAVOService.Partners[0];
	
	public int UICanvasHeight = 1200;
	
	/// <summary>
	/// Not stored separately: clicking is always the opposite of IsTapping.
	/// </summary>
	public bool IsClicking => !IsTapping;
	public int2 FieldAreaMin = new int2(0,0);
}
