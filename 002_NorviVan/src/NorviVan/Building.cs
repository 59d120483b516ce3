/*
 * Captures and restores a placed building's save record. GetState packs the description ID,
 * position, object id and any ICustomSaveData payload into a BuildingState. ApplyState moves the
 * object back and hands the payload to that same component; dynamic buildings report an empty
 * object id.
 */
using UnityEngine;

namespace NorviVan {
    [RequireComponent(typeof(UniqueId))]
    public class Building: MonoBehaviour
    {
        public BuildingDescription description;
        public bool dynamic;

        public BuildingState GetState()
        {
            var bs = new BuildingState();

            bs.dynamic = dynamic;
            bs.buildingId = description.ID;
            bs.position = transform.position;
            bs.objectId = GetObjectId();

            // The component is optional; when present it writes its own fields into the state's
            // VariantMap.
            var data = GetComponent<ICustomSaveData>();
            if (data != null)
                data.WriteSaveData(bs.data);

            return bs;
        }

        /// <summary>
        /// Dynamic buildings and buildings without a UniqueId both return an empty string, so they
        /// cannot be told apart by this id.
        /// </summary>
        public string GetObjectId()
        {
            if (dynamic)
                return "";

            UniqueId uid = GetComponent<UniqueId>();
            if (uid != null)
                return uid.id;
            return "";
        }

        public void ApplyState(BuildingState state)
        {
            transform.position = state.position;

            var data = GetComponent<ICustomSaveData>();
            if (data != null)
                data.ReadSave(state.data);
        }
    }
}
