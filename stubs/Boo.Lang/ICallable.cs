// Stand-in for the Boo runtime library (Boo.Lang.dll): Boo.Lang.ICallable.
namespace Boo.Lang
{
	public interface ICallable
	{
		object Call(object[] args);
	}
}
