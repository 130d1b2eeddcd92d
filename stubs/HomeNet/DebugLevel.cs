// stand-in for the HomeNet networking library (sessions and chat carried between the games of this machine)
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
