using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of layouts for a number of items: DisplayTemplate shows the layout made for that many
/// items and puts each item into its slot.
/// </summary>
public class TemplateGroup : MonoBehaviour
{
    [Serializable]
    private class Template
    {
        [SerializeField]
        private GameObject _root = null;
        [SerializeField]
        private Transform[] _slots = new Transform[0];

        public GameObject root { get { return _root; } }
        public Transform[] slots { get { return _slots; } }
    }

    [SerializeField]
    private List<Template> _templates = new List<Template>();

    /// <summary>
    /// Shows the template with exactly as many slots as instances (else the smallest that holds
    /// them all); without one the instances go straight under this object.
    /// </summary>
    public void DisplayTemplate(GameObject[] instances)
    {
        Template chosen = null;
        foreach (Template template in _templates)
        {
            if (template == null || template.slots.Length < instances.Length)
            {
                continue;
            }

            if (chosen == null || template.slots.Length < chosen.slots.Length)
            {
                chosen = template;
            }
        }

        foreach (Template template in _templates)
        {
            if (template != null && template.root != null)
            {
                template.root.SetActive(template == chosen);
            }
        }

        for (int i = 0; i < instances.Length; i++)
        {
            if (instances[i] == null)
            {
                continue;
            }

            Transform parent = chosen != null && chosen.slots[i] != null ? chosen.slots[i] : transform;
            instances[i].transform.SetParent(parent, false);
            instances[i].SetActive(true);
        }
    }
}
