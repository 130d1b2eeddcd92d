// stand-in for the HomeNet networking library (sessions and chat carried between the games of this machine)
namespace HomeNet
{
	public class NetLANDiscoveryParams
	{
	}
}
