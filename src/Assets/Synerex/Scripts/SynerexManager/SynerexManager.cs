/*
 * Singleton manager whose Init defers entirely to the base SingletonScript setup.
 */
using SimpleJSON;
using P31RestKit;
using Synerex;

public class SynerexManager : SingletonScript<SynerexManager>
{
	protected override void InternalInit ()
	{
	}

	public override void Init ()
	{
		base.Init ();
	}
}
