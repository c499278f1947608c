/*
 * Singleton wrapper that caches the shared InternetRoute in InternalInit and exposes its Enabled
 * flag. While no route is cached, reading gives false and setting logs an error instead of
 * throwing.
 */
using SimpleJSON;
using P31RestKit;
using Synerex;

public class InternetRouteScript : SingletonScript<InternetRouteScript> 
{
    public InternetRoute route;

    protected override void InternalInit ()
    {
    	route = InternetRoute.SharedRoute ();
    }

	public bool Enabled
	{
		get 
		{
			bool enabled = false;
			if(route.IsNotNull())
			{
				enabled = route.Enabled;
			}
			return enabled;
		}
		set 
		{
			if(route.IsNotNull())
			{
				route.Enabled = value;
			}
			else
			{
				Log.e("InternetRoute has not been initialized...");
			}
		}
	}
}
