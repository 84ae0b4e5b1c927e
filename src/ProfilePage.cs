using UnityEngine;

/// <summary>
/// The page listing the user profiles.
/// </summary>
public class ProfilePage : MonoBehaviour
{
}
