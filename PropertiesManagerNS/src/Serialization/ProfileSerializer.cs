/*
 * Converts property profile objects to and from a brace-delimited text form and keeps that text in
 * an encrypted file. serialize walks an object's instance fields and writes only those holding an
 * IProperty, each as a nested brace part. deserialize reads the type name from a part's header and
 * hands known property kinds to their own parse methods. Any other type is built as a new instance
 * whose fields are filled by recursing into each nested part found by findNextPart.
 * serializeProfile and deserializeProfile wrap this with CryptoWriter and CryptoReader, keyed by
 * bytes regenerated from the same two fixed seeds.
 */
using CryptoStream_NS;
using ReaderInterface;
using System;
using System.IO;
using System.Reflection;


namespace PropertiesManagerNS.Serialization
{
    /// <summary>
    /// Has only static members; the text format written by serialize must stay the format that
    /// deserialize, isProfileType and findNextPart take apart.
    /// </summary>
    public class ProfileSerializer
    {
        /// <summary>
        /// Seed getKey and getVector in every save and load; changing either makes files written
        /// before unreadable, so deserializeProfile would return null for them.
        /// </summary>
        private static readonly int SEED1 = 872164358;
        private static readonly int SEED2 = 987214391;
        /// <summary>
        /// Enclose a serialized object or a list of them, e.g. CHOICES{...}.
        /// </summary>
        public static readonly char OPENING = '{';
        public static readonly char CLOSING = '}';
        /// <summary>
        /// Separates the plain strings of a list, e.g. the values of a StringMultiSelectProperty.
        /// </summary>
        public static readonly char SPLIT_CHAR = '\u0013';
        public static string serialize(object o, string name = "")
        {
            var result = "{" + name + "\u0012" + o.GetType().AssemblyQualifiedName + "\u0011";
            var t = o.GetType();
            // GetFields with these flags does not return private fields declared in base classes,
            // so such fields are never written.
            var fields = t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            foreach (var field in fields)
            {
                var value = field.GetValue(o);
                // Fields holding anything other than an IProperty, including null, are skipped and
                // keep their constructed defaults on load.
                if (value is IProperty)
                    result += "{" + field.Name + "\u0012" + value.GetType().Name + "\u0011" + value.ToString() + "}";
            }
            result += "}";
            return result;
        }
        /// <summary>
        /// Returns null on any failure, since the outer catch swallows every exception; callers
        /// must treat null as not loadable.
        /// </summary>
        public static object deserialize(string code)
        {
            try
            {
                var delimPos1 = code.IndexOf('\u0012') + 1;
                var delimPos2 = code.IndexOf('\u0011', delimPos1) - delimPos1;
                var type = code.Substring(delimPos1, delimPos2);
                // Known property kinds are matched by short type name, which is what serialize
                // writes for nested fields.
                if (type.Equals(typeof(DirectoryProperty).Name))
                {
                    delimPos1 = code.IndexOf('\u0011') + 1;
                    delimPos2 = code.LastIndexOf("}") - delimPos1;
                    return DirectoryProperty.parse(code.Substring(delimPos1, delimPos2));
                }
                else if (type.Equals(typeof(FileProperty).Name))
                {
                    delimPos1 = code.IndexOf('\u0011') + 1;
                    delimPos2 = code.LastIndexOf("}") - delimPos1;
                    return FileProperty.parse(code.Substring(delimPos1, delimPos2));
                }
                else if (type.Equals(typeof(StringProperty).Name))
                {
                    delimPos1 = code.IndexOf('\u0011') + 1;
                    delimPos2 = code.LastIndexOf("}") - delimPos1;
                    return StringProperty.parse(code.Substring(delimPos1, delimPos2));
                }
                else if (type.Equals(typeof(StringParsingRuleProperty).Name))
                {
                    delimPos1 = code.IndexOf('\u0011') + 1;
                    delimPos2 = code.LastIndexOf("}") - delimPos1;
                    return StringParsingRuleProperty.parse(code.Substring(delimPos1, delimPos2));
                }
                else if (type.Equals(typeof(StringAutoFillProperty).Name))
                {
                    delimPos1 = code.IndexOf('\u0011') + 1;
                    delimPos2 = code.LastIndexOf("}") - delimPos1;
                    return StringAutoFillProperty.parse(code.Substring(delimPos1, delimPos2));
                }
                else if (type.Equals(typeof(DoubleProperty).Name))
                {
                    delimPos1 = code.IndexOf('\u0011') + 1;
                    delimPos2 = code.LastIndexOf("}") - delimPos1;
                    return DoubleProperty.parse(code.Substring(delimPos1, delimPos2));
                }
                else if (type.Equals(typeof(IntProperty).Name))
                {
                    delimPos1 = code.IndexOf('\u0011') + 1;
                    delimPos2 = code.LastIndexOf("}") - delimPos1;
                    return IntProperty.parse(code.Substring(delimPos1, delimPos2));
                }
                else if (type.Equals(typeof(BoolProperty).Name))
                {
                    delimPos1 = code.IndexOf('\u0011') + 1;
                    delimPos2 = code.LastIndexOf("}") - delimPos1;
                    return BoolProperty.parse(code.Substring(delimPos1, delimPos2));
                }
                else if (type.Equals(typeof(ObjectProperty).Name))
                {
                    delimPos1 = code.IndexOf('\u0011') + 1;
                    delimPos2 = code.LastIndexOf("}") - delimPos1;
                    var tmp = ObjectProperty.parse(code.Substring(delimPos1, delimPos2));
                    // An empty parsed value is returned as null, so the caller below leaves the
                    // field's existing value in place.
                    return tmp.get() == null ? null : tmp;
                }
                else if (type.Equals(typeof(EnumProperty).Name))
                {
                    delimPos1 = code.IndexOf('\u0011') + 1;
                    delimPos2 = code.LastIndexOf("}") - delimPos1;
                    var tmp = EnumProperty.parse(code.Substring(delimPos1, delimPos2));
                    return tmp.get() == null ? null : tmp;
                }
                else if (type.Equals(typeof(StringChoiceProperty).Name))
                {
                    delimPos1 = code.IndexOf('\u0011') + 1;
                    delimPos2 = code.LastIndexOf("}") - delimPos1;
                    var tmp = StringChoiceProperty.parse(code.Substring(delimPos1, delimPos2));
                    return tmp.get() == null ? null : tmp;
                }
                else if (type.Equals(typeof(StringMultiSelectProperty).Name))
                {
                    delimPos1 = code.IndexOf('\u0011') + 1;
                    delimPos2 = code.LastIndexOf("}") - delimPos1;
                    var tmp = StringMultiSelectProperty.parse(code.Substring(delimPos1, delimPos2));
                    return tmp.get() == null ? null : tmp;
                }
                else if (type.Equals(typeof(ObjectMultiSelectProperty).Name))
                {
                    delimPos1 = code.IndexOf('\u0011') + 1;
                    delimPos2 = code.LastIndexOf("}") - delimPos1;
                    var tmp = ObjectMultiSelectProperty.parse(code.Substring(delimPos1, delimPos2));
                    return tmp.get() == null ? null : tmp;
                }
                else if (type.Equals(typeof(ChoiceProperty).Name))
                {
                    delimPos1 = code.IndexOf('\u0011') + 1;
                    delimPos2 = code.LastIndexOf("}") - delimPos1;
                    var tmp = ChoiceProperty.parse(code.Substring(delimPos1, delimPos2));
                    return tmp.get() == null ? null : tmp;
                }
                else
                {
                    // Top-level parts carry an assembly-qualified name; BindChanger.ResolveType is
                    // the fallback when Type.GetType cannot find it.
                    var t = Type.GetType(type);
                    if (t == null)
                        t = CachingFramework.BindChanger.ResolveType(type);

                    if (t != null)
                    {
                        // The true argument allows a non-public parameterless constructor to be
                        // used.
                        var result = Activator.CreateInstance(t, true);

                        delimPos1 = code.IndexOf('\u0011') + 1;
                        // The outer closing '}' sits at code.Length - 1, so the loop stops once
                        // only that character is left.
                        while (delimPos1 < code.Length - 1)
                        {
                            // findNextPart moves delimPos1 past the part it returns, so each pass
                            // reads the next sibling field.
                            var nextPart = findNextPart(code, ref delimPos1);
                            if (nextPart != null)
                            {
                                var prop = deserialize(nextPart);
                                var name = nextPart.Substring(1, nextPart.IndexOf('\u0012') - 1);
                                var field = result.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                                if (prop != null && field != null)
                                {
                                    try
                                    {
                                        //handle new versions without calling (readers might not exist!)
                                        var old = field.GetValue(result);
                                        // update is called before the old value is replaced, so
                                        // the newly loaded property takes whatever it needs from
                                        // the instance built by the constructor.
                                        if (prop is IProperty && old is IProperty)
                                            ((IProperty)prop).update((IProperty)old); //new property will update the old
                                        field.SetValue(result, prop);
                                    }
                                    catch { }
                                }
                            }
                            else
                                delimPos1 = code.Length;
                        }
                        return result;
                    }
                }
            }
            catch
            { }
            return null;
        }


        /// <summary>
        /// Writes the whole profile as one line. On failure, the exception is printed to the
        /// console and rethrown to the caller.
        /// </summary>
        public static void serializeProfile(AbstractPropertiesProfile profile, string destination)
        {
            try
            {
                var key = getKey(SEED1);
                var vector = getVector(SEED2);
                CryptoStream_NS.CryptoWriter writer = new CryptoWriter(key, vector, destination);

                writer.WriteLine(serialize(profile));
                writer.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Deserialize the properties profile file 
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static AbstractPropertiesProfile deserializeProfile(String src)
        {
            object result = null;

            // A missing file, an unreadable file or a non-profile type all give a null result
            // without throwing.
            if (File.Exists(src))
            {
                var key = getKey(SEED1);
                var vector = getVector(SEED2);
                CryptoReader reader = null;
                try
                {

                    reader = new CryptoReader(key, vector, src);
                    string text = reader.ReadToEnd();
                    // The header is checked before building anything, so a file holding some other
                    // serialized type is rejected.
                    if (isProfileType(text))
                        result = deserialize(text);
                }
                catch (Exception) { }
                finally
                {
                    if (reader != null)
                        reader.Close();
                }
            }

            // OnFinishedLoading runs only after all fields have been set, and only on success.
            if (result != null)
                ((AbstractPropertiesProfile)result).OnFinishedLoading();
            return (AbstractPropertiesProfile)result;
        }

        /// <summary>
        /// Uses the same header parse as deserialize; a header without separators throws, which
        /// deserializeProfile catches.
        /// </summary>
        private static bool isProfileType(string code)
        {
            var delimPos1 = code.IndexOf('\u0012') + 1;
            var delimPos2 = code.IndexOf('\u0011', delimPos1) - delimPos1;
            var type = code.Substring(delimPos1, delimPos2);
            var t = Type.GetType(type);
            if (t == null)
                t = CachingFramework.BindChanger.ResolveType(type);
            return t != null && typeof(AbstractPropertiesProfile).IsAssignableFrom(t);
        }

        /// <summary>
        /// A Random built from the same seed gives the same sequence, so each call with SEED1
        /// rebuilds the same 32-byte key. Next(255) yields values from 0 to 254.
        /// </summary>
        private static byte[] getKey(int seed)
        {
            var key = new byte[32];
            var rand = new Random(seed);
            for (byte i = 1; i <= key.Length; i++)
            {
                key[i - 1] = (byte)rand.Next(255);
            }
            return key;
        }

        /// <summary>
        /// Builds a 16-byte vector the same way as getKey, seeded with SEED2.
        /// </summary>
        private static byte[] getVector(int seed)
        {
            var vec = new byte[16];
            Random rand = new Random(seed);

            for (byte i = 1; i <= vec.Length; i++)
            {
                vec[i - 1] = (byte)rand.Next(255);
            }

            return vec;
        }

        /// <summary>
        /// Retrieves the next brace-enclosed part of the code, starting the search at the given position
        /// </summary>
        /// <param name="code"></param>
        /// <param name="start"></param>
        /// <returns></returns>
        internal static string findNextPart(String code, ref int start)
        {
            // Depth counting lets a part contain nested parts. For example, "{a{b}}" read from 0
            // starts at 0, counts the '{' at 2, uncounts the '}' at 4 and ends at 6, returning the
            // whole string.
            try
            {
                int start_location = -1;
                int end_location = -1;
                int number_of_starting_tags = 0;
                for (int i = start; i < code.Length && end_location < 0; i++)
                {
                    // The first '{' found marks the start; any later '{' only raises the nesting
                    // count.
                    if (code[i] == '{' && start_location == -1)
                        start_location = i;
                    else if (code[i] == '{')
                        number_of_starting_tags++;
                    else if (code[i] == '}' && number_of_starting_tags > 0)
                        number_of_starting_tags--;
                    else if (code[i] == '}')
                        end_location = i + 1;
                }
                // With no closing brace, start becomes -1 and null is returned; deserialize then
                // ends its loop.
                start = end_location;

                if (start_location >= 0 && end_location >= 0 && end_location <= code.Length)
                    return code.Substring(start_location, end_location - start_location);
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
