/*
 * Field attribute for the Unity inspector that carries a display name and any number of context
 * variable names; when called with only a display name, contextVariables is an empty array.
 */
using System;
using UnityEngine;


    [AttributeUsage(AttributeTargets.Field)]
    public class EconomyDisplayAttribute : PropertyAttribute
    {
        public EconomyDisplayAttribute(string displayName, params string[] contextVariables)
        {
            this.displayName = displayName;
            this.contextVariables = contextVariables;
        }

        public string displayName { get; private set; }

        public string[] contextVariables { get; private set; }
    }
