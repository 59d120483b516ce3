/*
 * Completes a quest step once no collider on the Debris layer overlaps this object's
 * BoxCollider2D. On each frame after the first, if a QuestRunner exists, it tests the area. When
 * the area is clear it sets the step flag to 1, unless the quest is unknown or the flag is already
 * set, and on the next frame it deactivates itself.
 */
using UnityEngine;
using NorviVan.UI;


namespace NorviVan {

    [RequireComponent(typeof(BoxCollider2D))]
    public class DebrisQuestCheck: MonoBehaviour
    {
        public string questId;
        public string stepId;

        bool done = false;

        BoxCollider2D area;
        LayerMask mask;

        void Awake()
        {
            area = GetComponent<BoxCollider2D>();
            mask = LayerMask.GetMask("Debris");
        }

        void Start()
        {
        }

        void CheckArea()
        {
            var debrisCol = Physics2D.OverlapArea(area.bounds.min, area.bounds.max, mask);
            if (debrisCol == null)
            {
                // done is set before the quest lookups, so the object deactivates even when the
                // quest is missing or already flagged.
                done = true;

                var quest = QuestRunner.current.GetQuest(questId);
                if (quest == null)
                    return;
                if (QuestRunner.current.States.GetFlag(questId, stepId) > 0)
                    return;
                QuestRunner.current.SetFlag(quest, stepId, 1);
            }
        }

        int updateCount = 0;

        void Update()
        {
            updateCount++;

            if (done)
            {
                gameObject.SetActive(false);
                return;
            }

            // Skips the first frame, when updateCount is 1, and any frame without a
            // QuestRunner.current.
            if (updateCount < 2 || !QuestRunner.current)
                return;

            CheckArea();
        }
    }

}
