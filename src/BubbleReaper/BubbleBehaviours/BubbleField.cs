/*
 * Shows what a board field holds. setField stores the field and refreshSprite chooses the image:
 * center-star specials hide it, other specials use the special sprite table, and regular bubbles
 * use the bubble sprite table. An ice modifier also shows the ice object, and hasIce reads that
 * object's active state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BubbleReaper.BubbleBehaviours
{
    public class BubbleField : BubbleModuleAbstract
    {
        public Image imageComponent;
        public GameObject iceObject;

        Field field;

        public void
        setField(Field field)
        {
            this.field = field;
            refreshSprite();
        }

        public Field
        getField()
        {
            return field;
        }

        void
        refreshSprite()
        {
            // Image and ice are reset first, so a reused bubble does not keep the state of its
            // previous field.
            imageComponent.enabled = true;
            hideIce();

            // An empty field has no sprite here, so refreshing one throws.
            if (field.isEmpty()) throw new NotImplementedException("Invalid implementation!");

            if (field.isSpecial(Field.specialItems.centerStar))
            {
                imageComponent.enabled = false;
                return;
            }
                

            if (field.isSpecial())
            {
                imageComponent.sprite = levelEditorSettings.specialItemSprites[field.index];
                return;
            }

            imageComponent.sprite = levelEditorSettings.bubbleSprites[field.index];

            if (!field.isModified()) return;

            if (field.isModified(Field.bubbleModifiers.ice))
            {
                showIce();
                return;
            }
        }

        public bool
        hasIce()
        {
            return iceObject.activeSelf;
        }


        void
        hideIce()
        {
            iceObject.SetActive(false);
        }


        void
        showIce()
        {
            iceObject.SetActive(true);
        }
    }
}
