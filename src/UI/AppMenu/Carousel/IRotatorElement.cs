/*
 * An element receives its index, radius and angle at Init and hands back its rotate callback
 * through the out parameter.
 */
using System;

using UnityEngine;

using Utilities;

namespace UI.AppMenu.Carousel
{
    public interface IRotatorElement
    {
        string id { get; }
        void Init( int index, float radius, float localAngle, Action<int> switchIndex, out Action<float> rotateMethod );
    }
}
