using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Reflection;

static class ObjectExtensions {
    /// <summary>
    /// オブジェクトの内容を確認するためのバカ用関数
    /// </summary>
    public static string var_dump(this object obj, string savePath) {
#if UNITY_EDITOR
        string var_dump_string = var_dump(obj);
        return var_dump_string;
#else
        return "This function is used only A UNITY_EDITOR";
#endif
    }

    /// <summary>
    /// オブジェクトの内容を確認するためのバカ用関数
    /// </summary>
    public static string var_dump(this object obj) {
#if UNITY_EDITOR
        return _var_dump(obj, 0, new HashSet<object>());
#else
        return "This function is used only A UNITY_EDITOR";
#endif
    }
    private static string _var_dump(object obj, int recursionCount, HashSet<object> elements) {
        string padding = new string(' ', 2 * recursionCount);
        if (obj == null) return string.Format("{0}null\r\n", padding);
        if (recursionCount > 100) return string.Format("{0}ネストしすぎじゃね\r\n", padding);

        Type t = obj.GetType();
        if (!t.IsPrimitive && t != typeof(string) && !elements.Add(obj)) return string.Format("{0}循環参照してね\r\n", padding);

        var sb = new StringBuilder();

        if (t == typeof(Dictionary<object, object>)) {
            Dictionary<object, object> dic = (Dictionary<object, object>)obj;
            sb.Append(padding + t.ToString() + "(" + dic.Count + ")\r\n" + padding + "{\r\n");

            foreach (var kv in dic) {
                if (kv.Key.GetType() == typeof(byte[])) {
                    sb.Append(padding + " \"" + System.Text.Encoding.UTF8.GetString((byte[])kv.Key) + "\"=>\r\n");
                }
                else if (kv.Key.GetType() == typeof(string)) {
                    sb.Append(padding + " \"" + kv.Key + "\"=>\r\n");
                }
                else {
                    sb.Append(padding + " " + kv.Key.ToString() + "=>\r\n");
                }
                sb.Append(_var_dump(kv.Value, recursionCount + 1, elements));

            }
            sb.Append(padding + "}\r\n");
        }
        else if (t == typeof(byte[])) {
            sb.Append(padding + t.ToString() + "(" + ((Array)obj).Length + ")\r\n" + padding + "[\r\n");
            byte[] bytes = obj as byte[];
            string str = string.Empty;
            bool flag = false;

            try {
                str = System.Text.Encoding.UTF8.GetString(bytes);
                flag = true;
            }
            catch (System.Exception) {
            }

            if (bytes != null && !flag) {
                char[] hex = new char[bytes.Length * 2];
                for (int j = 0; j < bytes.Length; j++) {
                    hex[j * 2] = "0123456789ABCDEF"[bytes[j] >> 4];
                    hex[j * 2 + 1] = "0123456789ABCDEF"[bytes[j] & 15];
                }
                str = new string(hex);
            }

            sb.AppendFormat("  {0}{1}\r\n{2}]\r\n", padding, str, padding);
        }
        else if (t == typeof(object[]) || t.IsArray == true) {
            sb.Append(padding + t.ToString() + "(" + ((Array)obj).Length + ")\r\n" + padding + "[\r\n");
            int i = 0;
            foreach (var val in (Array)obj) {
                sb.Append(padding + " [" + i++ + "]=>\r\n");
                sb.Append(_var_dump(val, recursionCount + 1, elements));
            }
            sb.Append(padding + "]\r\n");
        }
        else if (t.GetMethod("ToArray") != null) {
            MethodInfo enumerator = t.GetMethod("GetEnumerator");
            PropertyInfo count = (t.GetProperty("Count") != null) ? t.GetProperty("Count") : t.GetProperty("Length");
            if (enumerator != null && count != null) {
                IEnumerator e = (IEnumerator)enumerator.Invoke(obj, null);
                sb.Append(padding + t.ToString() + "(" + count.GetGetMethod().Invoke(obj, null) + ")\r\n" + padding + "[\r\n");
                int i = 0;
                while (e.MoveNext()) {
                    sb.Append(padding + " [" + i++ + "]=>\r\n");
                    sb.Append(_var_dump(e.Current, recursionCount + 1, elements));
                }
                sb.Append(padding + "]\r\n");
                e.Reset();
            }
            else {
                sb.Append(padding + t.ToString() + "Error:なんぞこれ？誰か対応してください\r\n" + padding + "[\r\n");
                sb.Append(padding + "]\r\n");
            }
        }
        else if (t == typeof(string)) {
            sb.Append(padding + string.Empty + t.ToString() + "(" + ((string)obj).Length + ") \"" + obj.ToString() + "\"\r\n");
        }
        else if (t.IsPrimitive) {
            sb.Append(padding + string.Empty + t.ToString() + "(" + obj.ToString() + ")\r\n");
        }
        else {
            sb.Append(padding + "object(" + t.ToString() + ")\r\n");
            sb.Append(padding + "{\r\n");
            var bindings = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;
            FieldInfo[] fields = t.GetFields(bindings);
            for (int i = 0; i < fields.Length; i++) {
                sb.Append(padding + " [\"" + fields[i].Name + "\"]=>\r\n");
                sb.Append(_var_dump(fields[i].GetValue(obj), recursionCount + 1, elements));
            }
            sb.Append(padding + "}\r\n");
        }

        t = obj.GetType();
        if (!t.IsPrimitive && t != typeof(string)) {
            elements.Remove(obj);
        }

        return sb.ToString();
    }
}
