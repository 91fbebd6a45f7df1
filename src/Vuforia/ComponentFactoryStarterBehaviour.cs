/*
 * Installs VuforiaBehaviourComponentFactory as BehaviourComponentFactory.Instance when the
 * component wakes, by finding its own methods marked with FactorySetter and calling each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Registers a custom implementation of IBehaviorComponentFactory such that 
    /// classes in the Trackables and UnityExtensions namespaces will be generated
    /// using the custom implementation
    /// </summary>
    public class ComponentFactoryStarterBehaviour : MonoBehaviour
    {
        #region UNTIY_MONOBEHAVIOUR_METHODS

        void Awake()
        {
            // Collects both private and public instance methods declared on the runtime type
            // itself, so the private SetBehaviourComponentFactory is found; DeclaredOnly leaves
            // out inherited methods.
            List<MethodInfo> methods = GetType().GetMethods(BindingFlags.NonPublic |
                BindingFlags.Instance | BindingFlags.DeclaredOnly).ToList();
            methods.AddRange(GetType().GetMethods(BindingFlags.Public |
                BindingFlags.Instance | BindingFlags.DeclaredOnly));
            foreach (MethodInfo method in methods)
            {
                foreach (Attribute attribute in method.GetCustomAttributes(true))
                {
                    if (attribute is FactorySetter)
                    {
                        // Binding to Action requires a parameterless void method; a tagged method
                        // with any other signature makes this CreateDelegate overload throw rather
                        // than return null.
                        var factorySetterMethod = Delegate.CreateDelegate(
                            typeof(Action), this, method) as Action;
                        if (factorySetterMethod != null) factorySetterMethod();
                    }
                }
            }
        }

        #endregion // UNTIY_MONOBEHAVIOUR_METHODS


        #region FACTORY_METHODS

        [FactorySetter] private void SetBehaviourComponentFactory()
        {
            Debug.Log("Setting BehaviourComponentFactory");
            BehaviourComponentFactory.Instance = new VuforiaBehaviourComponentFactory();
        }

        #endregion // FACTORY_METHODS
    }
}
