/*
 * Loads an assembly by name or by file path, finds a type in it by its full name, and creates an
 * instance through its parameterless constructor. It also opens, or saves to a file, resources
 * embedded in a named assembly. Each step wraps a failure in a plain Exception whose message names
 * the assembly, file or type, and whose InnerException keeps the original error. Both creation
 * paths share CreateClrInstance, so the type checks and messages are the same whichever way the
 * assembly was loaded.
 */
using System;
using System.IO;
using System.Reflection;

namespace TalbeRel
{
    /// <summary>
    /// 別のアセンブリやDLLに含まれる型やリソースを
    /// 扱うためのユーティリティ
    /// </summary>
    public class CrossAsmUtility
    {
        /// <summary>
        /// アセンブリ名と型名を指定してインスタンスを生成します
        /// </summary>
        /// <param name="asmName">アセンブリ名</param>
        /// <param name="typeName">NameSpace.Class名</param>
        /// <returns></returns>
        public static object GetClrInstance(String asmName, String typeName)
        {
            Assembly asm = null;
            try
            {
                // Assembly.Load takes an assembly name, not a file path; GetClrInstanceFromFile
                // handles DLL paths.
                asm = Assembly.Load(asmName);
            }
            catch (Exception e)
            {
                string msg = "アセンブリ [" + asmName + "] が見つかりません";
                throw new Exception(msg, e);
            }

            return CreateClrInstance(asm, typeName);
        }


        /// <summary>
        /// DLLファイルのパスと型名を指定してインスタンスを生成します
        /// </summary>
        /// <param name="fileName">DLLのパス</param>
        /// <param name="typeName">NameSpace.Class名</param>
        /// <returns></returns>
        public static object GetClrInstanceFromFile(String fileName, String typeName)
        {
            Assembly asm = null;
            try
            {
                // LoadFrom loads from the given file, so a DLL outside the application's normal
                // probing locations can be used.
                asm = Assembly.LoadFrom(fileName);
            }
            catch (Exception e)
            {
                string msg = "DLL [" + fileName + "] が見つかりません";
                throw new Exception(msg, e);
            }

            return CreateClrInstance(asm, typeName);
        }

        /// <summary>
        /// 指定したアセンブリから型を取得し、インスタンスを生成します
        /// </summary>
        /// <param name="asm"></param>
        /// <param name="typeName"></param>
        /// <returns></returns>
        private static object CreateClrInstance(Assembly asm, String typeName)
        {
            object obj = null;

            System.Type type = null;
            try
            {
                // Assembly.GetType(string) returns null when the type is missing, so the null
                // check below is the usual not-found path; this catch handles errors such as a
                // malformed name. The name must include the namespace.
                type = asm.GetType(typeName);
            }
            catch (Exception ex)
            {
                string msg = "クラス [" + asm.FullName + ":" + typeName + "] が見つかりません";
                throw new Exception(msg, ex);
            }

            if (type == null)
            {
                string msg = "型情報　[" + typeName + "] が得られません";
                throw new Exception(msg);
            }


            // Rejects abstract classes, interfaces and non-classes such as structs and enums
            // before Activator is called.
            if (type.IsAbstract || type.IsInterface || type.IsClass == false)
            {
                string msg = "クラス [" + asm.FullName + ":" + typeName + "] はインスタンスを生成できません";
                throw new Exception(msg);
            }

            // インスタンス生成
            try
            {
                // Activator.CreateInstance(Type) needs a public parameterless constructor; a
                // missing constructor or an exception thrown inside it is wrapped here.
                obj = System.Activator.CreateInstance(type);
            }
            catch (Exception e)
            {
                string msg = "クラス [" + type.FullName + "] のインスタンス生成に失敗しました。";
                throw new Exception(msg, e);
            }

            return obj;
        }

        /// <summary>
        /// アセンブリに埋め込まれたリソースをファイルに保存する。
        /// 保存先のディレクトリは事前に作成されている必要があります。
        /// </summary>
        /// <param name="asmName"></param>
        /// <param name="resourceName"></param>
        /// <param name="fileName">保存先位置 あらかじめディレクトリが存在しなければならないことに注意</param>
        /// <returns></returns>
        public static bool ExtractResource(String asmName, string resourceName, String fileName)
        {
            bool okFlag = false;
            // The resource stream is disposed after saving, whether SaveBinaryStream returns or
            // throws.
            using (Stream reader = GetResourceStream(asmName, resourceName))
            {
                okFlag = IO.FileUtility.SaveBinaryStream(reader, fileName);
            }

            return okFlag;
        }

        /// <summary>
        /// アセンブリに埋め込まれたリソースのStreamを得ます。
        /// </summary>
        /// <param name="asmName"></param>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        public static Stream GetResourceStream(String asmName, String resourceName)
        {
            Assembly asm = null;
            try
            {
                asm = Assembly.Load(asmName);
            }
            catch (Exception e)
            {
                string msg = "アセンブリ [" + asmName + "] が見つかりません";
                throw new Exception(msg, e);
            }

            // GetManifestResourceStream returns null when no resource has exactly this name; the
            // caller owns the returned stream.
            return asm.GetManifestResourceStream(resourceName);
        }
    }
}
