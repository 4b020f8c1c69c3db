using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Platform.Storage;

namespace ZoomOSCSidecar.Tests
{
    /// <summary>
    /// Stands in for the file dialogs, which the headless platform lacks: each dialog picks the
    /// path that the test set in Path, or is cancelled while Path is null. Avalonia's storage
    /// interfaces are closed to user code, so the dialogs and the file are proxies.
    /// </summary>
    public class Dialogs : IStorageProviderFactory
    {
        public static readonly Dialogs Picker = new Dialogs();
        public string Path;

        public IStorageProvider CreateProvider(TopLevel topLevel)
        {
            var provider = DispatchProxy.Create<IStorageProvider, Proxy>();
            ((Proxy)(object)provider).Answer = Provider;
            return provider;
        }

        private object Provider(string member) => member switch
        {
            "get_CanOpen" or "get_CanSave" => true,
            "OpenFilePickerAsync" => Task.FromResult<System.Collections.Generic.IReadOnlyList<IStorageFile>>(
                Path == null ? Array.Empty<IStorageFile>() : new[] { File(Path) }),
            "SaveFilePickerAsync" => Task.FromResult(Path == null ? null : File(Path)),
            _ => throw new NotSupportedException(member),
        };

        private static IStorageFile File(string path)
        {
            var file = DispatchProxy.Create<IStorageFile, Proxy>();
            ((Proxy)(object)file).Answer = member => member switch
            {
                "get_Path" => new Uri(path),
                "get_Name" => System.IO.Path.GetFileName(path),
                "OpenReadAsync" => Task.FromResult<Stream>(System.IO.File.OpenRead(path)),
                "OpenWriteAsync" => Task.FromResult<Stream>(System.IO.File.Create(path)),
                "Dispose" => null,
                _ => throw new NotSupportedException(member),
            };
            return file;
        }

        public class Proxy : DispatchProxy
        {
            public Func<string, object> Answer;
            protected override object Invoke(MethodInfo targetMethod, object[] args) => Answer(targetMethod.Name);
        }
    }
}
