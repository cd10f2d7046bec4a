// Stand-in for UnityEngine value types and static services: vectors, colours, Mathf, Time, Input, Screen,
// Application, SystemInfo, QualitySettings, RectTransformUtility, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0f) { }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.92f, 0.016f, 1f); } }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Mathf
	{
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Abs(float f) { return Math.Abs(f); }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; } = Engine.frameStep;
	}

	public static class Input
	{
		public static Vector3 mousePosition;
	}

	public static class Screen
	{
		/// <summary>
		/// These start at 720 by 1280 and can be written here, while Unity's Screen.width and
		/// height are read-only and report the real window.
		/// </summary>
		public static int width = 720, height = 1280;
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; }
		/// <summary>
		/// Only prints the URL to the console here, while Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		public static void ExternalCall(string functionName, params object[] args) { }
	}

	public static class SystemInfo
	{
		// stable per machine; DEVICE_ID, when set, plays another device on the same machine
		public static string deviceUniqueIdentifier
		{
			get
			{
				string id = Environment.GetEnvironmentVariable("DEVICE_ID");
				return !string.IsNullOrEmpty(id) ? id : Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
			}
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// The rectangle and camera are ignored and the screen point comes back unchanged with
			// true, while Unity converts it into the rectangle's local space and can return false.
			localPoint = screenPoint;
			return true;
		}
	}

	// Strings kept in memory; Save() writes them to the file named by PLAYERPREFS_PATH (default PlayerPrefs.txt).
	public static class PlayerPrefs
	{
		static Dictionary<string, string> data;

		static string FilePath
		{
			get { string p = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH"); return string.IsNullOrEmpty(p) ? "PlayerPrefs.txt" : p; }
		}

		static Dictionary<string, string> Data
		{
			get
			{
				if (data == null)
					data = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return data;
			}
		}

		public static string GetString(string key) { string v; return Data.TryGetValue(key, out v) ? v : ""; }
		public static void SetString(string key, string value) { Data[key] = value; }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }
		public static void Reload() { data = null; }
	}
}
