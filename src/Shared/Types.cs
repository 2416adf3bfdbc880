/*
 * Declares pop-tip direction, action animation and entrance animation options, each numbered by
 * declaration order.
 */
namespace Shared
{
	public enum AMPopTipDirection
	{
		Up,
		Down,
		Left,
		Right,
		None
	}

	public enum AMPopTipActionAnimation
	{
		Bounce,
		Float,
		Pulse,
		None
	}

	public enum AMPopTipEntranceAnimation
	{
		Scale,
		Transition,
		None,
		Custom
	}
}
