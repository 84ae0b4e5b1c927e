
/// <summary>
/// Serializable pairing of a toggle and a name label with the ProfilePage they belong to.
/// </summary>
[System.Serializable]
public class ProfileButton {

	public  UnityEngine.UI.Toggle                  Checkbox;
	public  TMPro.TextMeshProUGUI				   NameText;

	public ProfilePage Page { get; set; }


}
