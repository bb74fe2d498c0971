/*
 * DeskObject subclass that adds no members of its own.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Fentalia
{
    public class Stone : DeskObject
    {
    }
}
