/*
 * Breaks a hierarchy of characters, each a child holding rigid-body pieces, apart with physics,
 * and can put it back together. Awake records every piece's components and local pose and builds
 * one flat renderer array. Explode starts one delayed coroutine per character; that coroutine
 * frees its pieces with an explosion push and starts a second delayed coroutine per piece for a
 * further push and a drag change. While exploding, FixedUpdate applies each piece's rolled
 * constant force and torque every physics step, and Restore stops all coroutines and returns
 * pieces to the recorded pose.
 */
using System;
using System.Collections;
using Fentalia;
using UnityEngine;

public class FracturedText : MonoBehaviour
{
    /// <summary>
    /// One direct child of this object; its own children are its pieces, stored at their child
    /// index.
    /// </summary>
    private class Character
    {
        public Transform Transform;
        public Piece[] Pieces;
    }

    /// <summary>
    /// LocalPosition and LocalRotation hold the pose recorded in Awake for Restore; ConstantForce
    /// and ConstantTorque are rolled when the character explodes and applied in every FixedUpdate.
    /// </summary>
    private class Piece
    {
        public Transform Transform;
        public Rigidbody Body;
        public Renderer Renderer;
        public Vector3 LocalPosition;
        public Quaternion LocalRotation;
        public Vector3 ConstantForce;
        public Vector3 ConstantTorque;
    }

    /// <summary>
    /// Each use reads .Random, so every character and every piece gets its own roll from these
    /// ranges.
    /// </summary>
    [SerializeField] private RangeFloat _explosionCharactersDelay;
    [SerializeField] private RangeFloat _explosionPiecesDelay;
    [SerializeField] private RangeFloat _explosionForce;
    [SerializeField] private RangeFloat _explosionRadius;
    [SerializeField] private RangeVector3 _constantForce;
    [SerializeField] private RangeVector3 _forceImpulse;
    [SerializeField] private RangeVector3 _constantTorque;
    [SerializeField] private RangeVector3 _torqueImpulse;
    [SerializeField] private RangeFloat _pieceMass;
    /// <summary>
    /// The initial drag values hold from a character's release until each piece's second delay
    /// ends, when _pieceDrag and _pieceAngularDrag replace them.
    /// </summary>
    [SerializeField] private RangeFloat _pieceDragInitial;
    [SerializeField] private RangeFloat _pieceAngularDragInitial;
    [SerializeField] private RangeFloat _pieceDrag;
    [SerializeField] private RangeFloat _pieceAngularDrag;

    private Transform _myTransform;
    private Character[] _characters;
    /// <summary>
    /// Renderers of all pieces of all characters, handed to OutOfViewRemover when exploding.
    /// </summary>
    private Renderer[] _allRenderers;

    private bool _isExploding;
    public bool IsExploding { get { return _isExploding; } }

    public void Explode()
    {
        Explode(null);
    }

    /// <summary>
    /// Each character waits its own delay from _explosionCharactersDelay; the coroutines run on
    /// this behaviour, so Restore's StopAllCoroutines cancels any that have not fired yet.
    /// </summary>
    public void Explode(OutOfViewRemover.WillDestroyCallback willDestroy)
    {
        int i = _characters.Length;
        while (--i >= 0)
        {
            StartCoroutine(ExplodeCharacter(_characters[i], _explosionCharactersDelay.Random));
        }
        AppSingleton<OutOfViewRemover>.Instance.Register(gameObject, _allRenderers, willDestroy);
        _isExploding = true;
    }

    /// <summary>
    /// Puts pieces back at the local pose captured in Awake and makes them kinematic again.
    /// Coroutines already waiting are stopped, so no delayed piece is released after a restore.
    /// </summary>
    public void Restore()
    {
        _isExploding = false;
        StopAllCoroutines();

        AppSingleton<OutOfViewRemover>.Instance.Unregister(gameObject);

        int i = _characters.Length;
        while (--i >= 0)
        {
            var character = _characters[i];
            int k = character.Pieces.Length;
            while (--k >= 0)
            {
                var piece = character.Pieces[k];
                piece.Body.isKinematic = true;
                piece.Renderer.enabled = true;
                piece.Transform.localPosition = piece.LocalPosition;
                piece.Transform.localRotation = piece.LocalRotation;
            }
        }
    }

    private void Awake()
    {
        _myTransform = transform;

        // Children are walked from last to first so each Character lands at its child index; j
        // sums the piece counts to size the renderer array.
        int i = _myTransform.childCount;
        _characters = new Character[i];
        Character character;
        int k, j = 0;
        while (--i >= 0)
        {
            character = new Character();
            _characters[i] = character;
            character.Transform = _myTransform.GetChild(i);

            k = character.Transform.childCount;
            j += k;

            character.Pieces = new Piece[k];
            while (--k >= 0)
            {
                var transform = character.Transform.GetChild(k);
                character.Pieces[k] = new Piece
                {
                    Transform = transform,
                    Body = transform.GetComponent<Rigidbody>(),
                    Renderer = transform.GetComponent<Renderer>(),
                    LocalPosition = transform.localPosition,
                    LocalRotation = transform.localRotation
                };
            }
        }


        // Fills the renderer array from the end with j counting down, so j is back at 0
        // afterwards; with characters of 2 and 3 pieces, j starts at 5, character 1 fills indices
        // 4, 3, 2 and character 0 fills 1, 0.
        _allRenderers = new Renderer[j];
        i = _characters.Length;
        while (--i >= 0)
        {
            character = _characters[i];
            k = character.Pieces.Length;
            while (--k >= 0)
            {
                _allRenderers[--j] = character.Pieces[k].Renderer;
            }
        }
    }

    /// <summary>
    /// ForceMode.Force adds the stored values as continuous forces each physics step, for as long
    /// as the text stays exploding.
    /// </summary>
    private void FixedUpdate()
    {
        if (!_isExploding)
        {
            return;
        }

        int i = _characters.Length;
        while (--i >= 0)
        {
            var character = _characters[i];
            int k = character.Pieces.Length;
            while (--k >= 0)
            {
                var piece = character.Pieces[k];
                piece.Body.AddForce(piece.ConstantForce, ForceMode.Force);
                piece.Body.AddTorque(piece.ConstantTorque, ForceMode.Force);
            }
        }
    }

    /// <summary>
    /// The centre is read after the delay, so pieces are pushed away from where the character is at
    /// the moment it is released.
    /// </summary>
    private IEnumerator ExplodeCharacter(Character character, float delay)
    {
        yield return new WaitForSeconds(delay);

        var position = character.Transform.position;
        {
            int k = character.Pieces.Length;
            while (--k >= 0)
            {
                var piece = character.Pieces[k];

                // Kinematic is switched off before the explosion force, since Unity ignores forces
                // on kinematic bodies.
                piece.Body.isKinematic = false;
                piece.Body.mass = _pieceMass.Random;
                piece.Body.drag = _pieceDragInitial.Random;
                piece.Body.angularDrag = _pieceAngularDragInitial.Random;
                piece.Body.AddExplosionForce(_explosionForce.Random, position, _explosionRadius.Random);
               
                piece.ConstantForce = _constantForce.Random;
                piece.ConstantTorque = _constantTorque.Random;

                // The per-piece delay starts counting at the character's release, so a piece's
                // second push comes after the sum of both rolled delays.
                StartCoroutine(ExplodeCharacterPiece(piece, position, _explosionPiecesDelay.Random));
            }
        }
    }

    /// <summary>
    /// Second stage: switches to the long-term drag, pushes again from the same centre with fresh
    /// rolls, then adds velocity-change impulses that ignore the piece's mass.
    /// </summary>
    private IEnumerator ExplodeCharacterPiece(Piece piece, Vector3 position, float delay)
    {
        yield return new WaitForSeconds(delay);

        piece.Body.drag = _pieceDrag.Random;
        piece.Body.angularDrag = _pieceAngularDrag.Random;
        piece.Body.AddExplosionForce(_explosionForce.Random, position, _explosionRadius.Random);

        piece.Body.AddForce(_forceImpulse.Random, ForceMode.VelocityChange);
        piece.Body.AddTorque(_torqueImpulse.Random, ForceMode.VelocityChange);
    }
}
