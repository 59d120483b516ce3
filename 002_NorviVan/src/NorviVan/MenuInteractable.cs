/*
 * Opens a menu from either a dialog action or a direct interaction. With createAndDestroy on,
 * ShowDialog instantiates menuPrefab under the canvas and destroys that instance on close. With it
 * off, ShowDialog opens menuPrefab itself and leaves it alive.
 */
using UnityEngine;
using UnityEngine.UI;

using NorviVan.UI;

namespace NorviVan
{
    public class MenuInteractable : MonoBehaviour, DialogActionProvider
    {
        public GameObject menuPrefab;
        public Canvas canvas;
        public bool createAndDestroy = true;
        public string menuLabel = "ACTION_NAME";

        /// <summary>
        /// Adds one entry labelled with the translated menuLabel; the character argument is not
        /// used.
        /// </summary>
        public void GetDialogActions(string character, DialogActions result)
        {
            //  Add dialog action that can open this dialog
            result.menuActions.Add(new DialogActions.DialogAction() { message = TranslationHandler.Translate(menuLabel), action = () => ShowDialog() });
        }

        private void ShowDialog()
        {
            GameObject menuObject = createAndDestroy ? Instantiate(menuPrefab, canvas.transform) : menuPrefab;
            var menu = menuObject.GetComponent<IMenu>();
            menu.Open();
                                                                                  //  Destroy opened window
            menu.OnClose.AddListener(() => { if (createAndDestroy) Destroy(menuObject); });
        }

        public void OnInteract(InteractionEvent eventData)
        {
            ShowDialog();
        }
    }
}
