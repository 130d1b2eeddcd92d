// stand-in for the HomeNet networking library (in-process)
namespace HomeNet
{
	// Ordered: a smaller value is a more important message.
	public enum DebugLevel
	{
		ERROR,
		WARNING,
		INFO,
		DEBUG_1,
		DEBUG_2,
		DEBUG_3
	}
}
