// Stand-in for Plugin.Media (the camera and the gallery are device parts): the phone is asked
// for the path of an image file, which is copied where the device would store the photo. An
// empty answer is a cancel.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Stubs;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small }
    public enum CameraDevice { Rear, Front }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public CameraDevice DefaultCamera { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public void Dispose() { }
    }
}

namespace Plugin.Media
{
    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();
        /// <summary>
        /// These always report true here, whereas the plugin reports what the device offers.
        /// </summary>
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            string origen = await Dispositivo.Preguntar("[camara " + options.DefaultCamera + "] ruta de la foto:");
            if (string.IsNullOrWhiteSpace(origen)) return null;
            string carpeta = Path.Combine(Dispositivo.Imagenes, options.Directory);
            Directory.CreateDirectory(carpeta);
            string nombre = Path.GetFileNameWithoutExtension(options.Name), extension = Path.GetExtension(options.Name);
            string destino = Path.Combine(carpeta, options.Name);
            for (int i = 1; File.Exists(destino); i++)
                destino = Path.Combine(carpeta, nombre + "_" + i + extension);
            // PhotoSize is ignored and the file is copied at full size; the plugin scales the
            // photo down when PhotoSize is Small.
            File.Copy(origen.Trim(), destino);
            return new MediaFile(destino);
        }

        public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options)
        {
            string origen = await Dispositivo.Preguntar("[galeria] ruta de la foto:");
            if (string.IsNullOrWhiteSpace(origen)) return null;
            string carpeta = Path.Combine(Dispositivo.Imagenes, "temp");
            Directory.CreateDirectory(carpeta);
            string destino = Path.Combine(carpeta, Path.GetFileName(origen.Trim()));
            File.Copy(origen.Trim(), destino, true);
            return new MediaFile(destino);
        }
    }
}
