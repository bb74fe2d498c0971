/*
 * Blows apart an object built from child rigidbodies. OnEnable snapshots every rigidbody under
 * this object as a Piece with its local pose. Explode then raises WillExplode and starts one
 * coroutine per active piece, walking the stages of Settings in order. Once _isExploded is set,
 * FixedUpdate keeps pushing each piece with its constant force and torque, and Restore undoes
 * pose, kinematic state and those forces. With AutoRemoveAfterDisappearing, the root or its
 * children are handed to OutOfViewRemover, whose callback empties the pieces and disables this
 * component.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

namespace Fentalia
{
    public class FracturedExplosion : MonoBehaviour
    {
        /// <summary>
        /// Raised before any piece is touched or the explosion centre is read.
        /// </summary>
        public event EventHandlerSender<FracturedExplosion> WillExplode;

        public ExplosionSettings Settings;
        public bool ExplodeAutomatically = true;
        public bool AutoRemoveAfterDisappearing;
        public bool RemoveMyGameObjectToo;
        /// <summary>
        /// Serves as both the explosion centre and the object handed to the remover; it falls back
        /// to this transform in OnEnable.
        /// </summary>
        public Transform RootTransform;

        /// <summary>
        /// Rebuilt on every OnEnable and emptied by OnWillDestroy.
        /// </summary>
        private Piece[] _pieces;
        private bool _isExploded;



        /// <summary>
        /// The coroutines reread Settings at every stage, so a change made mid-explosion affects
        /// the stages not yet reached.
        /// </summary>
        public void SetSettings([NotNull] ExplosionSettings settings)
        {
            Settings = settings;
        }


        public void Explode()
        {
            EventTools.Notify(WillExplode, this);

            _isExploded = true;
            // Read once, so every piece is pushed from the same point even if the root moves
            // during stage delays.
            Vector3 position = RootTransform.position;
            int i = _pieces.Length;
            while (--i >= 0)
            {
                Piece piece = _pieces[i];
                // Inactive pieces get no stages at all; their pose is still restored by Restore.
                if (piece.GameObject.activeInHierarchy)
                {
                    StartCoroutine(ExplodePiece(piece, position));
                }
            }
            if (AutoRemoveAfterDisappearing)
            {
                StartCoroutine(RemoveAfterDisappering());
            }
        }


        /// <summary>
        /// Puts pieces back at the local pose taken in OnEnable and makes them kinematic so they
        /// stay there; zeroing the constant force and torque stops FixedUpdate from pushing them,
        /// and stopping the coroutines keeps stages still waiting on a delay from flinging them.
        /// </summary>
        public void Restore()
        {
            _isExploded = false;
            StopAllCoroutines();
            int i = _pieces.Length;
            while (--i >= 0)
            {
                Piece piece = _pieces[i];
                piece.Body.isKinematic = true;
                // Only pose, kinematic flag and constant force and torque are reset; mass, drag
                // and gravity keep the values of the last stage applied.
                piece.Transform.localPosition = piece.LocalPosition;
                piece.Transform.localRotation = piece.LocalRotation;
                // Piece is a class, so Set changes the Vector3 stored in it, which FixedUpdate
                // reads.
                piece.ConstantForce.Set(0f, 0f, 0f);
                piece.ConstantTorque.Set(0f, 0f, 0f);
            }
        }



        private IEnumerator ExplodePiece(Piece piece, Vector3 position)
        {
            // The array length is reread on each pass, so the stage count follows the current
            // asset.
            for (int i = 0; i < Settings.Settings.Length; ++i)
            {
                ExplosionIterationSettings settings = Settings.Settings[i];
                ExplosionFieldsMask mask = settings.FieldsMaskConsideringParent;
                if ((mask & ExplosionFieldsMask.Delay) == ExplosionFieldsMask.Delay)
                {
                    // WaitForSeconds counts scaled time, so the delay stretches or pauses with the
                    // time scale.
                    yield return new WaitForSeconds(settings.Delay.Random);
                }
                // A stage that leaves IsKinematic or UseGravity out of its mask still sets the
                // body dynamic and gravity-free. A stage with only a delay therefore also releases
                // the piece.
                if ((mask & ExplosionFieldsMask.IsKinematic) == ExplosionFieldsMask.IsKinematic)
                {
                    piece.Body.isKinematic = settings.IsKinematic;
                }
                else
                {
                    piece.Body.isKinematic = false;
                }
                if ((mask & ExplosionFieldsMask.UseGravity) == ExplosionFieldsMask.UseGravity)
                {
                    piece.Body.useGravity = settings.UseGravity;
                }
                else
                {
                    piece.Body.useGravity = false;
                }
                if ((mask & ExplosionFieldsMask.Mass) == ExplosionFieldsMask.Mass)
                {
                    piece.Body.mass = settings.Mass.Random;
                }
                if ((mask & ExplosionFieldsMask.Drag) == ExplosionFieldsMask.Drag)
                {
                    piece.Body.drag = settings.Drag.Random;
                }
                if ((mask & ExplosionFieldsMask.AngularDrag) == ExplosionFieldsMask.AngularDrag)
                {
                    piece.Body.angularDrag = settings.AngularDrag.Random;
                }
                if ((mask & ExplosionFieldsMask.Explosion) == ExplosionFieldsMask.Explosion)
                {
                    // Unity's explosion force falls off with distance from the centre and is zero
                    // for bodies beyond the radius.
                    piece.Body.AddExplosionForce(settings.ExplosionForce.Random, position,
                        settings.ExplosionRadius.Random);
                }
                if ((mask & ExplosionFieldsMask.ForceImpulse) == ExplosionFieldsMask.ForceImpulse)
                {
                    piece.Body.AddForce(settings.ForceImpulse.Random, ForceMode.Impulse);
                }
                if ((mask & ExplosionFieldsMask.TorqueImpulse) == ExplosionFieldsMask.TorqueImpulse)
                {
                    piece.Body.AddTorque(settings.TorqueImpulse.Random, ForceMode.Impulse);
                }
                if ((mask & ExplosionFieldsMask.ConstantForce) == ExplosionFieldsMask.ConstantForce)
                {
                    // This replaces, rather than adds to, the force that FixedUpdate applies every
                    // physics step from now on.
                    piece.ConstantForce = settings.ConstantForce.Random;
                }
                if ((mask & ExplosionFieldsMask.ConstantTorque) == ExplosionFieldsMask.ConstantTorque)
                {
                    piece.ConstantTorque = settings.ConstantTorque.Random;
                }
            }
        }



        [UsedImplicitly]
        private void OnEnable()
        {
            if (RootTransform == null)
            {
                RootTransform = transform;
            }
            // Inactive children are included so their poses are saved too; this object's own
            // rigidbody counts as well if it has one.
            Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>(true);
            int i = bodies.Length;
            _pieces = new Piece[i];
            while (--i >= 0)
            {
                Piece piece = new Piece();
                piece.Body = bodies[i];
                piece.GameObject = piece.Body.gameObject;
                piece.Transform = piece.GameObject.transform;
                // Taken on each enable, so re-enabling after an explosion records the scattered
                // pose as the one Restore returns to.
                piece.LocalPosition = piece.Transform.localPosition;
                piece.LocalRotation = piece.Transform.localRotation;
                _pieces[i] = piece;
            }
        }


        [UsedImplicitly]
        private void Start()
        {
            // Start runs once per component, so re-enabling does not explode again.
            if (ExplodeAutomatically)
            {
                Explode();
            }
        }


        [UsedImplicitly]
        private void FixedUpdate()
        {
            if (!_isExploded)
            {
                return;
            }
            int i = _pieces.Length;
            while (--i >= 0)
            {
                Piece piece = _pieces[i];
                // ForceMode.Force is continuous, so the push is scaled by the physics step.
                piece.Body.AddForce(piece.ConstantForce, ForceMode.Force);
                piece.Body.AddTorque(piece.ConstantTorque, ForceMode.Force);
            }
        }


        private IEnumerator RemoveAfterDisappering()
        {
            yield return new WaitForEndOfFrame();
            // Registers the whole root with no callback; otherwise only the children are
            // registered, and OnWillDestroy is called back.
            if (RemoveMyGameObjectToo)
            {
                AppSingleton<OutOfViewRemover>.Instance.Register(RootTransform.gameObject);
            }
            else
            {
                var children = new GameObject[RootTransform.childCount];
                int i = children.Length;
                while (--i >= 0)
                {
                    children[i] = RootTransform.GetChild(i).gameObject;
                }
                AppSingleton<OutOfViewRemover>.Instance.Register(RootTransform.gameObject, children, OnWillDestroy);
            }
        }


        private bool OnWillDestroy([NotNull] GameObject myGameObject, [NotNull] Object[] toRemove)
        {
            // An empty array turns the piece loops into no-ops, and disabling stops FixedUpdate.
            // The method returns true to the remover.
            _pieces = new Piece[0];
            enabled = false;
            _isExploded = false;
            return true;
        }


        private class Piece
        {
            public GameObject GameObject;
            public Transform Transform;
            public Rigidbody Body;
            public Vector3 LocalPosition;
            public Quaternion LocalRotation;
            public Vector3 ConstantForce;
            public Vector3 ConstantTorque;
        }
    }
}
