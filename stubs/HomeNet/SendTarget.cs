// stand-in for the HomeNet networking library (sessions and chat carried between the games of this machine)
namespace HomeNet
{
	// Everybody: every other player of the session. ClientOnly: every player, the sender included.
	// Sender: the session's host (the sender itself when the host sends).
	public enum SendTarget
	{
		Everybody,
		ClientOnly,
		Sender
	}
}
