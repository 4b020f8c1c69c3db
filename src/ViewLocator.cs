/*
 * Picks the view for any ViewModelBase by its type name and creates it without arguments, or shows
 * a "Not Found" text block.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using ZoomOSCSidecar.ViewModels;

namespace ZoomOSCSidecar
{
    /// <summary>
    /// Turns a view model into its view by name: ViewModels.XViewModel becomes Views.XView.
    /// </summary>
    public class ViewLocator : IDataTemplate
    {
        public Control Build(object data)
        {
            var name = data.GetType().FullName.Replace("ViewModel", "View");
            // A name without an assembly lets Type.GetType search only the calling assembly and
            // the core library, so views in other assemblies give null.
            var type = Type.GetType(name);

            if (type != null)
            {
                return (Control)Activator.CreateInstance(type);
            }
            return new TextBlock { Text = "Not Found: " + name };
        }

        public bool Match(object data)
        {
            return data is ViewModelBase;
        }
    }
}
