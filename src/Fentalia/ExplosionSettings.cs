/*
 * Holds an ordered array of explosion stages as an asset, and can inherit stage values from a
 * parent asset of the same type. Assigning a different Parent runs SyncWithParent. For each stage
 * index the parent also has, it copies the fields that the parent has in effect but this stage
 * does not set itself. It then stores the merged mask in FieldsMaskConsideringParent, which
 * FracturedExplosion reads to decide what each stage applies. The merge reads the parent's already
 * merged mask, so a chain of parents resolves correctly only when each asset is synced after its
 * own parent.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Fentalia
{
    [CreateAssetMenu(menuName = "Fentalia/Explosion Settings")]
    public class ExplosionSettings : ScriptableObject
    {
        /// <summary>
        /// Serialized so the link survives in the asset; CloneFrom and Clear write this field
        /// directly and so skip SyncWithParent.
        /// </summary>
        [SerializeField]
        private ExplosionSettings _parent;
        /// <summary>
        /// One entry per stage, applied in index order by FracturedExplosion.
        /// </summary>
        public ExplosionIterationSettings[] Settings;


        public ExplosionSettings Parent
        {
            get { return _parent; }
            // Resyncs only when the parent actually changes, so assigning the same parent again
            // does not pick up later edits to it.
            set
            {
                if (_parent == value)
                {
                    return;
                }
                _parent = value;
                SyncWithParent();
            }
        }


        /// <summary>
        /// Copies the parent reference without resyncing. A deep copy gets its own array of the
        /// same length, filled element by element. A shallow copy shares the very array instance,
        /// so replacing an element through either asset shows in both.
        /// </summary>
        public void CloneFrom([NotNull] ExplosionSettings other, bool isDeep)
        {
            _parent = other._parent;
            if (isDeep)
            {
                Settings = new ExplosionIterationSettings[other.Settings.Length];
                int i = Settings.Length;
                while (--i >= 0)
                {
                    Settings[i] = other.Settings[i];
                }
            }
            else
            {
                Settings = other.Settings;
            }
        }


        public void Clear()
        {
            _parent = null;
            // An empty array rather than null keeps the loops over Settings valid.
            Settings = new ExplosionIterationSettings[0];
        }


        private void SyncWithParent()
        {
            int i = Settings.Length;
            while (--i >= 0)
            {
                // Stages with no parent, or past the end of the parent's array, keep only their
                // own fields as the effective mask.
                if (_parent == null || i >= _parent.Settings.Length)
                {
                    Settings[i].FieldsMaskConsideringParent = Settings[i].FieldsMask;
                    continue;
                }
                ExplosionIterationSettings parentSettings = _parent.Settings[i];
                // These are the fields the parent has in effect, its own or inherited, minus those
                // this stage sets itself. For example, if the parent's effective mask is Mass|Drag
                // and this stage's own mask is Drag, only Mass is copied, and this stage's Drag
                // wins.
                var parentFieldsMaskConsideringMySelf =
                    parentSettings.FieldsMaskConsideringParent & ~Settings[i].FieldsMask;
                if ((parentFieldsMaskConsideringMySelf & ExplosionFieldsMask.Delay) == ExplosionFieldsMask.Delay)
                {
                    Settings[i].Delay = parentSettings.Delay;
                }
                if ((parentFieldsMaskConsideringMySelf & ExplosionFieldsMask.Mass) == ExplosionFieldsMask.Mass)
                {
                    Settings[i].Mass = parentSettings.Mass;
                }
                if ((parentFieldsMaskConsideringMySelf & ExplosionFieldsMask.Drag) == ExplosionFieldsMask.Drag)
                {
                    Settings[i].Drag = parentSettings.Drag;
                }
                if ((parentFieldsMaskConsideringMySelf & ExplosionFieldsMask.AngularDrag) ==
                    ExplosionFieldsMask.AngularDrag)
                {
                    Settings[i].AngularDrag = parentSettings.AngularDrag;
                }
                // One flag covers both force and radius, so they are always inherited together.
                if ((parentFieldsMaskConsideringMySelf & ExplosionFieldsMask.Explosion) == ExplosionFieldsMask.Explosion)
                {
                    Settings[i].ExplosionForce = parentSettings.ExplosionForce;
                    Settings[i].ExplosionRadius = parentSettings.ExplosionRadius;
                }
                if ((parentFieldsMaskConsideringMySelf & ExplosionFieldsMask.ForceImpulse) ==
                    ExplosionFieldsMask.ForceImpulse)
                {
                    Settings[i].ForceImpulse = parentSettings.ForceImpulse;
                }
                if ((parentFieldsMaskConsideringMySelf & ExplosionFieldsMask.TorqueImpulse) ==
                    ExplosionFieldsMask.TorqueImpulse)
                {
                    Settings[i].TorqueImpulse = parentSettings.TorqueImpulse;
                }
                if ((parentFieldsMaskConsideringMySelf & ExplosionFieldsMask.ConstantForce) ==
                    ExplosionFieldsMask.ConstantForce)
                {
                    Settings[i].ConstantForce = parentSettings.ConstantForce;
                }
                if ((parentFieldsMaskConsideringMySelf & ExplosionFieldsMask.ConstantTorque) ==
                    ExplosionFieldsMask.ConstantTorque)
                {
                    Settings[i].ConstantTorque = parentSettings.ConstantTorque;
                }
                if ((parentFieldsMaskConsideringMySelf & ExplosionFieldsMask.IsKinematic) ==
                    ExplosionFieldsMask.IsKinematic)
                {
                    Settings[i].IsKinematic = parentSettings.IsKinematic;
                }
                if ((parentFieldsMaskConsideringMySelf & ExplosionFieldsMask.UseGravity) ==
                    ExplosionFieldsMask.UseGravity)
                {
                    Settings[i].UseGravity = parentSettings.UseGravity;
                }
                // The result is the inherited fields plus this stage's own fields, so a grandchild
                // synced after this asset also sees fields from further up the chain.
                Settings[i].FieldsMaskConsideringParent = parentFieldsMaskConsideringMySelf | Settings[i].FieldsMask;
            }
        }
    }
}
