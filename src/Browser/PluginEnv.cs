using System;
using System.Collections.Generic;
using System.Reflection;

namespace Gallefen.Apps.Browser
{
    /// <summary>
    /// Binds one plugin object to one window.
    /// </summary>
    class PluginWindow
    {
        PluginWindowInterface window;
        object instance;

        public PluginWindow(PluginWindowInterface window, Assembly assembly, string typeName, Dictionary<string, string> parameters)
        {
            this.window = window;
            // The type is looked up by name in the loaded assembly. It must have public settable
            // Browser and Parameters properties and a public parameterless Init.
            this.instance = assembly.CreateInstance(typeName);
            Type type = this.instance.GetType();

            PropertyInfo browserProperty = type.GetProperty("Browser");
            // Browser and Parameters are both set before Init is invoked.
            browserProperty.SetValue(instance, window.Browser, null);

            PropertyInfo parametersProperty = type.GetProperty("Parameters");
            parametersProperty.SetValue(instance, parameters, null);
        }

        public void Init()
        {
            Type type = this.instance.GetType();
            MethodInfo initMethod = type.GetMethod("Init");
            initMethod.Invoke(instance, null);
        }
    }

    static class Plugin
    {
        static Assembly assembly;
        static List<PluginWindow> windows;

        public static void OnCreateWindow(PluginWindowInterface window)
        {
            // With no filename parameter no assembly is loaded and windows get no plugin.
            if (assembly != null)
            {
                // When filename is given, a missing typename key throws KeyNotFoundException.
                windows.Add(new PluginWindow(window, assembly, Program.Parameters["typename"], Program.Parameters));
                windows[windows.Count - 1].Init();
            }
        }

        public static void Init()
        {
            windows = new List<PluginWindow>();

            // Must run before OnCreateWindow, because the windows list is created here. The list
            // exists even if LoadFrom throws.
            if (Program.Parameters.ContainsKey("filename"))
            {
                assembly = Assembly.LoadFrom(Program.Parameters["filename"]);
            }
        }
    }
}
