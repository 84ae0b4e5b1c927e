/*
 * Scene component describing one place in a tree of evolve-chip places: parent and child links,
 * step index, order, color, position, rotation and the chip placed there.
 */
using UnityEngine;

public class EvolveChipPlace : MonoBehaviour
{
    public bool IsDealt;
	public EvolveChipPlace Parent;
	public EvolveChipPlace[] Children = new EvolveChipPlace[0];

	public int StepIndex;
	public bool IsStepTarget;
	public int Order;
	public ItemColor Color = ItemColor.Unknown;
	
	public Vector3 Pos = Vector3.zero;
	public float Rotation;
	
	public EvolveChip Chip;
	
	public Vector3   DealtPos = Vector3.zero;
}
