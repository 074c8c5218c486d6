/*
 * Has MvvmCross load the Visibility plugin's PluginLoader at startup.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Visibility;

namespace IT.Evvorix.GarbeVik.GUI.Bootstrap
{
	public class VisibilityPluginBootstrap
		: MvxPluginBootstrapAction<PluginLoader>
	{
	}
}
