// Stand-in for the NativeCamera plug-in: a machine without a camera, so taking a picture answers at once with no file (null),
// as when the user takes none.
public static class NativeCamera
{
    public delegate void CameraCallback(string path);

    public enum PreferredCamera { Default = -1, Rear = 0, Front = 1 }

    public static void TakePicture(CameraCallback callback, int maxSize = -1, bool saveAsJPEG = true, PreferredCamera preferredCamera = PreferredCamera.Default)
    {
        callback?.Invoke(null);
    }
}
