// Stand-ins for Unity's plain components and assets (2D physics parts, ParticleSystem, Material, RenderTexture,
// Shader, Graphics.Blit) and the Android Java bridge, which logs what it was asked.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }

    // moves its object by its velocity on each fixed step (no gravity, no collisions)
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        internal void Step(float dt) => transform.position += (Vector3)(velocity * dt);
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Plays nothing here; Unity starts emitting particles.
        /// </summary>
        public void Play() { }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always true here; Unity reports whether the GPU supports the shader.
        /// </summary>
        public bool isSupported => true;
    }

    public class Material : Object
    {
        public Shader shader { get; set; } = new Shader();
    }
    public class RenderTexture : Texture { }

    public static class Graphics
    {
        /// <summary>
        /// Copies nothing here; Unity draws source into dest through the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            if (GetType() == typeof(AndroidJavaObject)) Debug.Log($"AndroidJavaObject new {className}({Args(args)})");
        }
        static string Args(object[] a) => string.Join(", ", a.Select(x => x?.ToString() ?? "null"));
        /// <summary>
        /// Results are default values here; Unity returns the Java call's real result.
        /// </summary>
        static T Result<T>(string what) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(what) : default;

        public void Call(string methodName, params object[] args) => Debug.Log($"AndroidJavaObject {className}.{methodName}({Args(args)})");
        public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return Result<T>($"{className}.{methodName}()"); }
        public void CallStatic(string methodName, params object[] args) => Debug.Log($"AndroidJavaClass {className}.{methodName}({Args(args)})");
        public T CallStatic<T>(string methodName, params object[] args) { CallStatic(methodName, args); return Result<T>($"{className}.{methodName}()"); }
        public T GetStatic<T>(string fieldName) { Debug.Log($"AndroidJavaClass get {className}.{fieldName}"); return Result<T>($"{className}.{fieldName}"); }
        public void SetStatic<T>(string fieldName, T val) => Debug.Log($"AndroidJavaClass set {className}.{fieldName} = {val}");
        public void Dispose() { }
        public override string ToString() => className;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
