/*
 * Has MvvmCross load the Color plugin's PluginLoader at startup.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Color;

namespace IT.Evvorix.GarbeVik.GUI.Bootstrap
{
	public class ColorPluginBootstrap
		: MvxPluginBootstrapAction<PluginLoader>
	{
	}
}
