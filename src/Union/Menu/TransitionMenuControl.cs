using UnityEngine;

namespace Union.Menu
{
    /// <summary>
    /// The menu transitions of the game: a transition shows the menu of that name and hides the
    /// other menus shown.
    /// </summary>
    public class TransitionMenuControl
    {
        public void TransitionTo(string transition)
        {
            Menu[] menus = Object.FindObjectsOfType<Menu>(true);
            Menu target = null;
            foreach (Menu menu in menus)
            {
                if (menu.name == transition)
                {
                    target = menu;
                    break;
                }
            }
            if (target == null)
            {
                Debug.Log("TransitionTo: no menu named:" + transition);
                return;
            }
            foreach (Menu menu in menus)
            {
                if ((menu != target) && menu.gameObject.activeSelf)
                {
                    menu.gameObject.SetActive(false);
                }
            }
            target.gameObject.SetActive(true);
        }
    }
}
