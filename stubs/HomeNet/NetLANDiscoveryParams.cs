// stand-in for the HomeNet networking library (in-process)
namespace HomeNet
{
	public class NetLANDiscoveryParams
	{
	}
}
