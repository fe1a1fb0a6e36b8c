/*
 * A ScriptableObject asset that holds an economy's variables, objects, equations, modifiers,
 * modifier priority order and binding-provider references in serialized lists hidden from the
 * inspector, and exposes them through read-only views. The variables view lists subscribed
 * property variables before auxiliary ones, and bindableItems appends subscribed objects after
 * that, so name lookups scan subscribed variables first. Each lookup returns the first match via
 * FirstOrDefault and gives null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;


    public class Economy : ScriptableObject
    {
        public IEnumerable<EconomyVariable> subscribedVariables
        {
            get { return _subscribedPropertyVariables.AsEnumerable(); }
        }
        
        public IEnumerable<EconomyObject> subscribedObjects
        {
            get { return _subscribedObjects.AsEnumerable(); }
        }
        
        public IEnumerable<EconomyVariable> auxVariables
        {
            get
            {
                // Select with an identity lambda yields a lazy iterator over the live list rather
                // than the list object itself, so callers see later additions on each enumeration.
                return _auxVariables.Select(variable => variable);
            }
        }

        public IEnumerable<EconomyBindingProviderReference> bindingProviderReferences
        {
            get { return _bindingProviderReferences.Select(provider => provider); }
        }

        public IEnumerable<EconomyVariable> variables
        {
            // Concat is lazy: each enumeration reads both lists as they are at that moment,
            // subscribed entries first.
            get { return _subscribedPropertyVariables.Concat(_auxVariables); }
        }

        public IEnumerable<EconomyEquation> equations
        {
            get { return _storedEquations.AsEnumerable(); }
        }

        public IEnumerable<EconomyModifier> modifiers
        {
            get { return _storedModifiers.AsEnumerable(); }
        }
        
        public ReadOnlyCollection<EconomyModifierPriority> modifierPriorities
        {
            get { return _modifierPriorities.AsReadOnly(); }
        }

        public IEnumerable<IEconomyBindable> bindableItems
        {
            // Enumeration order is subscribed variables, then auxiliary variables, then subscribed
            // objects.
            get { return variables.Cast<IEconomyBindable>().Concat(subscribedObjects.Cast<IEconomyBindable>()); }
        }

        public EconomyBindingProviderReference GetReferenceForProviderTypeAndID(Type providerType, int id)
        {
            // Null entries are skipped, and Type equality is exact, so a subclass of providerType
            // does not match; gives null when no reference has both that type and that ID.
            return _bindingProviderReferences.Where(reference => reference != null && reference.providerType == providerType && reference.providerID == id).FirstOrDefault();
        }

        [SerializeField, HideInInspector] private List<EconomyModifierPriority> _modifierPriorities = new List<EconomyModifierPriority>();
        [SerializeField, HideInInspector] private List<EconomyVariable> _auxVariables = new List<EconomyVariable>();
        [SerializeField, HideInInspector] private List<EconomyVariable> _subscribedPropertyVariables = new List<EconomyVariable>();
        [SerializeField, HideInInspector] private List<EconomyObject> _subscribedObjects = new List<EconomyObject>();
        [SerializeField, HideInInspector] private List<EconomyEquation> _storedEquations = new List<EconomyEquation>();
        [SerializeField, HideInInspector] private List<EconomyModifier> _storedModifiers = new List<EconomyModifier>();
        [SerializeField, HideInInspector] private List<EconomyBindingProviderReference> _bindingProviderReferences = new List<EconomyBindingProviderReference>();

        public EconomyVariable GetVariable(string varRef)
        {
            // Matches on the object name; with a duplicate name the subscribed variable wins over
            // an auxiliary one, because variables lists subscribed ones first.
            return variables.Where(variable => variable.name == varRef).FirstOrDefault();
        }

        public EconomyObject GetObject(string objRef)
        {
            return subscribedObjects.Where(obj => obj.identifier == objRef).FirstOrDefault();
        }
        
        internal int GetPriorityRank(EconomyModifierPriority priority)
        {
            // IndexOf is zero-based and returns -1 when absent, so ranks start at 1 and an
            // unlisted priority gets 0; for example, the third entry ranks 3.
            return _modifierPriorities.IndexOf(priority) + 1;
        }
    }
