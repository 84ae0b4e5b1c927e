using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The page listing the user profiles: one ProfileButton per profile slot shows the slot's name and
/// is checked for the active profile, and checking another selects it; the add button writes a new
/// profile named by the name field in the first free slot, the remove button deletes the active one.
/// Each profile keeps its own progress under its slot's PlayerPrefs keys (UserUtils).
/// </summary>
public class ProfilePage : MonoBehaviour
{
    public ProfileButton[] Buttons = new ProfileButton[0];
    public TMP_InputField NameField;
    public Button AddButton;
    public Button RemoveButton;

    private bool refreshing;

    void Awake()
    {
        for (int i = 0; i < Buttons.Length; i++)
        {
            int index = i;
            Buttons[i].Page = this;
            // A click on the checked profile unchecks it; the refresh checks it again.
            Buttons[i].Checkbox.onValueChanged.AddListener(delegate (bool on) { if (refreshing) return; if (on) Select(index); else Refresh(); });
        }
        if (AddButton != null)
            AddButton.onClick.AddListener(delegate { Add(NameField != null ? NameField.text : null); });
        if (RemoveButton != null)
            RemoveButton.onClick.AddListener(Remove);
    }

    void OnEnable()
    {
        Refresh();
    }

    /// <summary>
    /// Shows the written profiles (and the active one) by name, checks the active one and hides the
    /// free slots. A profile without a name shows "Player n".
    /// </summary>
    public void Refresh()
    {
        refreshing = true;
        int current = UserUtils.GetUserIndex();
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].Checkbox.gameObject.SetActive(i == current || UserUtils.HasUser(i));
            Buttons[i].Checkbox.isOn = (i == current);
            string name = UserUtils.GetUserName(i);
            if (Buttons[i].NameText != null)
                Buttons[i].NameText.text = (string.IsNullOrEmpty(name) || name == UserUtils.userNameDefault) ? "Player " + (i + 1) : name;
        }
        if (AddButton != null)
            AddButton.interactable = FreeSlot() >= 0;
        refreshing = false;
    }

    /// <summary>Writes the active profile, then reads the one of the slot (a new one if none) as the current user.</summary>
    public void Select(int index)
    {
        CurrentUser.main.Save();
        UserUtils.SetUserIndex(index);
        Load();
    }

    /// <summary>A new profile with that name in the first free slot, selected.</summary>
    public void Add(string name)
    {
        int slot = FreeSlot();
        if (slot < 0)
            return;
        UserUtils.SetUserName(slot, name);
        Select(slot);
    }

    /// <summary>Deletes the active profile's keys and selects the first profile left (else a new one).</summary>
    public void Remove()
    {
        UserUtils.RemoveProfileFromDevice();
        int next = 0;
        for (int i = Buttons.Length - 1; i >= 0; i--)
            if (UserUtils.HasUser(i))
                next = i;
        UserUtils.SetUserIndex(next);
        Load();
    }

    private int FreeSlot()
    {
        for (int i = 0; i < Buttons.Length; i++)
            if (i != UserUtils.GetUserIndex() && !UserUtils.HasUser(i))
                return i;
        return -1;
    }

    private void Load()
    {
        CurrentUser.main = UserUtils.ReadProfileFromDevice();
        CurrentUser.main.Save();
        ItemCounter.RefreshAll();
        LevelMapDisplayer.RefreshAll();
        Refresh();
    }
}
