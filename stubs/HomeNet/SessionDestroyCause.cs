// stand-in for the HomeNet networking library (sessions and chat carried between the games of this machine)
namespace HomeNet
{
	public enum SessionDestroyCause
	{
		unknown,
		user_call,
		user_exit_game,
		failed_connection,
		kick_out,
		lost_connection,
		max_players_count
	}
}
