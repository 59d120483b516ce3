/*
 * Toggles a flag GameObject's active state on each interaction and stores it as an int under the
 * key "flag", restoring it when a save is read.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace NorviVan
{
    public class TestTree : MonoBehaviour, ICustomSaveData, IInteractableConsumer
    {
        public GameObject flag;

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }


        public bool Flag
        {
            get => flag.activeSelf;
            set => flag.SetActive(value);

        }

        public void ReadSave(VariantMap data)
        {
            // A missing key reads as the default 0, which leaves the flag hidden.
            Flag = data.GetValue("flag", 0) > 0;
        }

        public void WriteSaveData(VariantMap data)
        {
            data.SetIntValue("flag", Flag ? 1 : 0);
        }

        public void OnInteract(InteractionEvent eventData)
        {
            Flag = !Flag;
        }
    }
}
