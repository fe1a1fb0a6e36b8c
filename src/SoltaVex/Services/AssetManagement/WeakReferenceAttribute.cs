/*
 * Empty PropertyAttribute that carries no data beyond its type.
 */
using UnityEngine;

namespace SoltaVex.Services.AssetManagement
{
    public class WeakReferenceAttribute : PropertyAttribute
    {

    }
}
