/*
 * Declares the game's shared types: small enums, generic callback delegates, serializable
 * name/value and explosion-settings structs, and interfaces for effects, sharing, storage and URL
 * opening. None of these types carries logic. They only fix the shapes that other code agrees on.
 */
using System;
using Fentalia;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace Fentalia
{
	public enum AudioVariantMode
	{
		General,
		Varied
	}

	/// <summary>
	/// The four delegate shapes cover callbacks with arguments only, sender only, no parameters, or
	/// sender plus arguments.
	/// </summary>
	public delegate void EventHandlerArgs<TArgs>(TArgs args);

	public delegate void EventHandlerSender<TSender>(TSender sender);

	public delegate void EventHandlerVoid();

	public delegate void EventHandler<TSender, TArgs>(TSender sender, TArgs args);

	/// <summary>
	/// Each member is a single bit, so masks can combine them freely.
	/// </summary>
	[Flags]
	public enum ExplosionFieldsMask
	{
		Delay = 0x1,
		Mass = 0x2,
		Drag = 0x4,
		AngularDrag = 0x8,
		/// <summary>
		/// One bit for the ExplosionForce and ExplosionRadius pair below.
		/// </summary>
		Explosion = 0x10,
		/// <summary>
		/// No member of this mask uses the 0x20 bit.
		/// </summary>
		ForceImpulse = 0x40,
		TorqueImpulse = 0x80,
		ConstantForce = 0x100,
		ConstantTorque = 0x200,
		IsKinematic = 0x400,
		UseGravity = 0x800
	}

	[Serializable]
	public struct ExplosionIterationSettings
	{
		/// <summary>
		/// FlagsEnum lets the inspector edit this field as a combination of bits, and each bit
		/// names a field below.
		/// </summary>
		[FlagsEnum(typeof(ExplosionFieldsMask))]
		public ExplosionFieldsMask FieldsMask;

		public ExplosionFieldsMask FieldsMaskConsideringParent;

		public RangeFloat Delay;

		public RangeFloat Mass;

		public RangeFloat Drag;

		public RangeFloat AngularDrag;

		public RangeFloat ExplosionForce;

		public RangeFloat ExplosionRadius;

		/// <summary>
		/// The impulse and constant force or torque settings use RangeVector3, while the scalar
		/// settings use RangeFloat.
		/// </summary>
		public RangeVector3 ForceImpulse;

		public RangeVector3 TorqueImpulse;

		public RangeVector3 ConstantForce;

		public RangeVector3 ConstantTorque;

		public bool IsKinematic;

		public bool UseGravity;
	}

	public interface IEffect
	{
		float Float0 { get; set; }

		void Enable();

		void Disable();
	}

	public interface ISharingProvider
	{
		bool IsSupported { get; }

		bool HasFacebook { get; }

		bool HasTwitter { get; }

		bool HasInstagram { get; }

		void ShareFacebook(string text, string url, string imagePath);

		void ShareTwitter(string text, string url, string imagePath);

		void ShareInstagram(string text, string url, string imagePath);

		void ShareCommon(string text, string url, string imagePath, Rect rc);
	}

	public interface IStorageProvider
	{
		int GameProgress { get; set; }

		int GameNumber { get; set; }

		void Synchronize();
	}

	public interface IUrlOpener
	{
		void OpenUrl(string url, string specialUrl);
	}

	public enum LoopedSfxMode
	{
		Room,
		Game
	}

	public enum MatchType
	{
		None,
		Three,
		Four,
		Five,
		Combo,
		/// <summary>
		/// Count comes after None, Three, Four, Five and Combo, so its value is 5, the number of
		/// members before it.
		/// </summary>
		Count
	}

	[Serializable]
	public struct NamedColor
	{
		public string Name;

		public Color Value;
	}

	[Serializable]
	public struct NamedFloat
	{
		public string Name;

		public float Value;
	}

	/// <summary>
	/// The underlying type is ulong, but the members still take the default values 0 to 4.
	/// </summary>
	public enum ProfilerColor : ulong
	{
		Blue,
		Green,
		Purple,
		Orange,
		Red
	}

	public enum SoundRandomMode
	{
		Uniform,
		NotSameTwice,
		FirstOften,
		Descending
	}
}
