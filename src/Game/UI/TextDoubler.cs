/*
 * Copies the text of the nearest Text above this object into its own Text, on enable and whenever
 * the two differ.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    [RequireComponent(typeof(Text))]
    public class TextDoubler : MonoBehaviour
    {
        private Text myText;
        private Text targetText;

        private void Awake()
        {
            myText = GetComponent<Text>();
            // Starts the search at the parent, so this object's own Text is skipped; the parent
            // itself is checked first, then its ancestors.
            targetText = transform.parent.GetComponentInParent<Text>();
        }

        private void OnEnable()
        {
            Refresh();
        }

        private void Update()
        {
            if (!targetText.text.Equals(myText.text))
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            myText.text = targetText.text;
        }
    }
}
