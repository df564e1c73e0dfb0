// Stand-in for the Unity engine: time, input, camera, resources, sprites, audio, logging and the application,
// with only the members the game's scripts and the example call.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine {

    public static class Time {

        public static float deltaTime {
            // Fixed at one sixtieth of a second, whereas in Unity it is the measured length of the
            // last frame.
            get { return 1f / 60f; }
        }
    }

    public static class Input {

        internal static bool buttonDown;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button) {
            return button == 0 && buttonDown;
        }
    }

    public class Camera : Component {

        public float orthographicSize = 5f;

        public int pixelWidth {
            // A fixed 1024 by 768 screen, whereas Unity reports the real size.
            get { return 1024; }
        }

        public int pixelHeight {
            get { return 768; }
        }

        private float UnitsPerPixel {
            get { return 2f * orthographicSize / pixelHeight; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            var center = transform.position;
            return new Vector3(center.x + (position.x - pixelWidth / 2f) * UnitsPerPixel, center.y + (position.y - pixelHeight / 2f) * UnitsPerPixel, 0);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) {
            var center = transform.position;
            return new Vector3((position.x - center.x) / UnitsPerPixel + pixelWidth / 2f, (position.y - center.y) / UnitsPerPixel + pixelHeight / 2f, 0);
        }
    }

    public static class Resources {

        public static Object Load(string path) {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset(File.ReadAllText(file));
        }
    }

    public class TextAsset : Object {

        public TextAsset(string text) {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public class Sprite : Object {
    }

    public class SpriteRenderer : Component {

        public Sprite sprite;
        public int sortingOrder;
    }

    public class AudioSource : Component {

        public bool isPlaying { get; private set; }

        public void Play() {
            isPlaying = true;
            // Nothing is heard: Play only sets isPlaying and logs the object's name.
            Engine.Log.Add(gameObject.name);
        }

        public void Stop() {
            isPlaying = false;
        }
    }

    public static class Debug {

        public static void Log(object message) {
            Engine.Log.Add(message.ToString());
        }

        public static void LogWarning(object message) {
            Engine.Log.Add("Warning: " + message);
        }
    }

    public static class Application {

        public static void LoadLevel(string name) {
            Engine.nextScene = name;
        }

        public static void Quit() {
            Engine.Running = false;
        }
    }

    public class WaitForSeconds {

        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public struct LayerMask {

        public static int NameToLayer(string layerName) {
            return layerName == "UI" ? 5 : -1;
        }
    }
}
