/// <summary>
/// Three consecutive values from zero to two, with KeyCompleted as the default.
/// </summary>
public enum KeyCompletedAnimation
{
	KeyCompleted,
	KeyCompletedIntroducing,
	KeyCompletedIntroducingDone
}
