// Stand-ins for the packages and assets the scripts use: Anti-Cheat Toolkit's obscured types
// (CodeStage.AntiCheat.ObscuredTypes), I2 Localization (I2.Loc) and its prize wheel
// (I2.MiniGames), EnhancedScroller (EnhancedUI), MiniJSON and the toJson() extension, the image
// cropper (ImageCropper), UIEffect's captured image (Coffee.UIExtensions), UIGradientUtils, and
// the namespaces TMPro and Lean.Gui that are imported only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>Prefs; the stand-in keeps them in the engine's prefs file.</summary>
    public static class ObscuredPrefs
    {
        public static string GetString(string key, string def = "") => PlayerPrefs.GetString("obscured." + key, def);
        public static void SetString(string key, string value) => PlayerPrefs.SetString("obscured." + key, value);
        public static int GetInt(string key, int def = 0) => PlayerPrefs.GetInt("obscured." + key, def);
        public static void SetInt(string key, int value) => PlayerPrefs.SetInt("obscured." + key, value);
    }

    public struct ObscuredString
    {
        readonly string value;
        ObscuredString(string value) { this.value = value; }
        public static implicit operator ObscuredString(string s) => new ObscuredString(s);
        public static implicit operator string(ObscuredString s) => s.value;
        public override string ToString() => value ?? "";
    }

    public struct ObscuredInt
    {
        readonly int value;
        ObscuredInt(int value) { this.value = value; }
        public static implicit operator ObscuredInt(int i) => new ObscuredInt(i);
        public static implicit operator int(ObscuredInt i) => i.value;
        public override string ToString() => "" + value;
    }
}

namespace I2.Loc
{
    /// <summary>
    /// Translations read from the language source I2Languages.csv beside the program: a line of
    /// language names, a line of their codes, then a term a line, separated by ';'. The device
    /// language is the setting DEVICE_LANGUAGE (a language name), else English.
    /// </summary>
    public static class LocalizationManager
    {
        static List<string[]> rows;
        public static string CurrentLanguageCode = "en";

        static List<string[]> Rows => rows ??= File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "I2Languages.csv"))
            .Where(l => l.Length > 0).Select(l => l.Split(';')).ToList();

        public static string GetCurrentDeviceLanguage() => Environment.GetEnvironmentVariable("DEVICE_LANGUAGE") ?? "English";

        public static string GetLanguageCode(string language)
        {
            int i = Array.IndexOf(Rows[0], language);
            return i > 0 ? Rows[1][i] : "";
        }

        public static string GetTranslation(string term)
        {
            int i = Array.IndexOf(Rows[1], CurrentLanguageCode);
            var row = Rows.Skip(2).FirstOrDefault(r => r[0] == term);
            return row != null && i > 0 && i < row.Length ? row[i] : null;
        }
    }
}

namespace I2.MiniGames
{
    public class PrizeWheel_Reward : MonoBehaviour
    {
        public float Probability = 1;
    }

    /// <summary>
    /// Spins for spinSeconds, stops on a reward picked by the rewards' probabilities (its
    /// PrizeWheel_Reward children, in order) and reports its index.
    /// </summary>
    public class PrizeWheel : MonoBehaviour
    {
        public float spinSeconds = 3;
        public UnityEvent<int> OnRewardSelected = new UnityEvent<int>();
        bool spinning;

        public void StartSpinning()
        {
            if (spinning) return;
            var rewards = GetComponentsInChildren<PrizeWheel_Reward>(true);
            float pick = UnityEngine.Random.Range(0f, rewards.Sum(r => r.Probability));
            int index = 0;
            while (index < rewards.Length - 1 && pick >= rewards[index].Probability) pick -= rewards[index++].Probability;
            StartCoroutine(Spin(index));
        }

        IEnumerator Spin(int index)
        {
            spinning = true;
            yield return new WaitForSeconds(spinSeconds);
            spinning = false;
            OnRewardSelected.Invoke(index);
        }
    }
}

namespace EnhancedUI
{
    public class SmallList<T> : IEnumerable<T>
    {
        readonly List<T> items = new List<T>();
        public int Count => items.Count;
        public T this[int i] { get => items[i]; set => items[i] = value; }
        public void Add(T item) => items.Add(item);
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }
}

namespace EnhancedUI.EnhancedScroller
{
    public delegate void CellViewVisibilityChangedDelegate(EnhancedScrollerCellView cellView);

    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public int dataIndex;
        public bool active;
    }

    /// <summary>Shows every cell of its delegate's data as a child object, in order.</summary>
    public class EnhancedScroller : MonoBehaviour
    {
        public IEnhancedScrollerDelegate Delegate;
        public CellViewVisibilityChangedDelegate cellViewVisibilityChanged;
        readonly List<EnhancedScrollerCellView> cells = new List<EnhancedScrollerCellView>();

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView prefab)
        {
            var cell = Instantiate(prefab.gameObject, transform).GetComponent<EnhancedScrollerCellView>();
            cell.gameObject.SetActive(true);
            return cell;
        }

        public void ReloadData()
        {
            foreach (var old in cells)
            {
                old.active = false;
                cellViewVisibilityChanged?.Invoke(old);
                DestroyImmediate(old.gameObject);
            }
            cells.Clear();
            int n = Delegate.GetNumberOfCells(this);
            for (int i = 0; i < n; i++)
            {
                var cell = Delegate.GetCellView(this, i, i);
                cell.dataIndex = i;
                cell.active = true;
                cells.Add(cell);
                cellViewVisibilityChanged?.Invoke(cell);
            }
        }
    }
}

namespace MiniJSON
{
    /// <summary>JSON to and from Dictionary&lt;string, object&gt;, List&lt;object&gt;, strings and numbers.</summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            try
            {
                using var doc = JsonDocument.Parse(json);
                return BestHTTP.SocketIO.Socket.Convert(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        public static string Serialize(object o) => JsonSerializer.Serialize(o);
    }
}

/// <summary>The toJson() extension that the scripts call on socket objects.</summary>
public static class JsonExtensions
{
    public static string toJson(this Dictionary<string, object> dict) => MiniJSON.Json.Serialize(dict);
}

/// <summary>The cropper: it crops the image to the largest centred square the settings allow.</summary>
public class ImageCropper
{
    public delegate void CropResult(bool result, Texture originalImage, Texture2D croppedImage);
    public delegate void ImageResizePolicy(ref int width, ref int height);

    public class Settings
    {
        public bool ovalSelection, autoZoomEnabled;
        public Color imageBackground;
        public float selectionMinAspectRatio, selectionMaxAspectRatio;
    }

    public static ImageCropper Instance { get; } = new ImageCropper();

    public void Show(Texture image, CropResult onCrop, Settings settings, ImageResizePolicy policy)
    {
        int width = image.width, height = image.height;
        policy?.Invoke(ref width, ref height);
        bool ok = width > 0 && height > 0;
        int side = Math.Min(width, height);
        var cropped = new Texture2D(side, side) { name = image.name };
        if (image is Texture2D t) cropped.data = t.data;
        Engine.Post(() => onCrop(ok, image, ok ? cropped : null));
    }
}

namespace Coffee.UIExtensions
{
    /// <summary>Captures the screen behind a dialog into its texture.</summary>
    public class UIEffectCapturedImage : RawImage
    {
        int captures;
        public void Capture()
        {
            captures++;
            texture = new Texture2D(Screenshot.width, Screenshot.height) { name = "capture " + captures };
            Debug.Log("Captured background " + captures);
        }
    }

    static class Screenshot { public const int width = 1080, height = 1920; }
}

public static class UIGradientUtils
{
    /// <summary>A 2x3 matrix: the linear part and a translation.</summary>
    public struct Matrix2x3
    {
        public float m00, m01, m02, m10, m11, m12;

        public static Vector2 operator *(Matrix2x3 m, Vector2 v) =>
            new Vector2(m.m00 * v.x + m.m01 * v.y + m.m02, m.m10 * v.x + m.m11 * v.y + m.m12);
    }

    /// <summary>The unit vector at the angle, in degrees.</summary>
    public static Vector2 RotationDir(float angle)
    {
        double rad = angle * Math.PI / 180;
        return new Vector2((float)Math.Cos(rad), (float)Math.Sin(rad));
    }

    /// <summary>The rect's four corners, in the order of a glyph's quad: top-left, top-right, bottom-right, bottom-left.</summary>
    public static readonly Vector2[] VerticePositions = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };

    /// <summary>
    /// Maps a point of the rect to (along dir, across dir), each from 0 to 1 over the rect: y is 0
    /// at the corner furthest against the normal of dir and 1 at the one furthest along it.
    /// </summary>
    public static Matrix2x3 LocalPositionMatrix(Rect rect, Vector2 dir)
    {
        float cx = rect.x + rect.width / 2, cy = rect.y + rect.height / 2;
        Vector2 normal = new Vector2(-dir.y, dir.x);
        float along = Math.Abs(dir.x) * rect.width + Math.Abs(dir.y) * rect.height;
        float across = Math.Abs(normal.x) * rect.width + Math.Abs(normal.y) * rect.height;
        var m = new Matrix2x3
        {
            m00 = dir.x / along, m01 = dir.y / along,
            m10 = normal.x / across, m11 = normal.y / across,
        };
        m.m02 = 0.5f - (m.m00 * cx + m.m01 * cy);
        m.m12 = 0.5f - (m.m10 * cx + m.m11 * cy);
        return m;
    }
}

namespace TMPro
{
    /// <summary>The scripts import this namespace and use none of it.</summary>
    internal static class Unused { }
}

namespace Lean.Gui
{
    /// <summary>The scripts import this namespace and use none of it.</summary>
    internal static class Unused { }
}
