// Stand-in for the camera helper library OpenCvCamera (a camera is a device). The stand-in camera
// is a still JPEG file named by the environment variable STANDIN_CAMERA_IMAGE: with no such file
// there is no camera (GetCameraList is empty), else it is camera 0 and every frame is that image.
using System;
using System.Collections.Generic;
using System.IO;

public class OpenCvCamera : IDisposable
{
    string image;

    public List<string> GetCameraList()
    {
        string path = Environment.GetEnvironmentVariable("STANDIN_CAMERA_IMAGE");
        return string.IsNullOrEmpty(path) || !File.Exists(path) ? new List<string>() : new List<string> { path };
    }

    public void Start(int index)
    {
        List<string> cameras = GetCameraList();
        if (index >= cameras.Count) throw new InvalidOperationException("no camera " + index);
        image = cameras[index];
    }

    public void SetFrameSize(int width, int height) { }

    public void SetFrameRate(int fps) { }

    public bool IsOpenCamera() { return image != null; }

    public byte[] GetFrameData() { return File.ReadAllBytes(image); }

    public void Close() { image = null; }

    public void Dispose() { Close(); }
}
