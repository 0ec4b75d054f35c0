/*
 * Static helpers that create, test, extract and read zip archives through the default factory,
 * which always yields the DotNetZip-based DNZipFile. Overloads without a parameter object use
 * GetCreateParam932: code page 932, no Unicode and no password. The class also handles combined
 * paths of the form archive!/entry and splits them to read one entry as an in-memory stream.
 * Wrong-password errors from extraction are rethrown as MyBadPasswordException, so callers need no
 * library types.
 */
using System;
using System.IO;
using Ionic.Zip;
using TalbeRel.IO;
using TalbeRel.Zip.DNZ;

namespace TalbeRel.Zip
{
	public static class ZipUtil
	{

		#region const
		// ZipEntryパスとZipファイルパスを連結する文字列
		private const string ZIP_SEPARATOR = "!/";
		#endregion const

		#region Factory Method(932)

		public static void CreateZipFile932(string zipFileName, string addFileOrDirectoryName, string directoryPathInArchive){
			// The using block disposes the creator even when Save throws, for example because the
			// target file already exists.
			using (IZipCreator zc = CreateDefaultZipCreator(GetCreateParam932()))
			{
				zc.AddItem(addFileOrDirectoryName, directoryPathInArchive);
				zc.Save(zipFileName);
			}
		}

		public static void CreateZipFile932(
			string zipFileName,
			string addFileOrDirectoryName,
			string directoryPathInArchive,
			ZipToolCreateParam zipParam)
		{
			using (IZipCreator zc = CreateDefaultZipCreator(zipParam))
			{
				zc.AddItem(addFileOrDirectoryName, directoryPathInArchive);
				zc.Save(zipFileName);
			}
		}

		public static void ExtractZipAll(string zipFileName, string outputDirectory)
		{
			// Only the library's BadPasswordException is translated; other extraction errors
			// propagate unchanged, and the original exception is not kept as an inner exception.
			using (IZipExtractor ze = CreateDefaultZipExtractor(zipFileName, GetCreateParam932()))
			{
				try
				{
					ze.ExtractAll(outputDirectory);
				}
				catch (BadPasswordException)
				{
					throw new MyBadPasswordException();
				}
			}
		}

		public static void ExtractZipAll(string zipFileName, string outputDirectory, ZipToolCreateParam param)
		{
			using (IZipExtractor ze = CreateDefaultZipExtractor(zipFileName, param))
			{
				try
				{
					ze.ExtractAll(outputDirectory);
				}
				catch (BadPasswordException)
				{
					throw new MyBadPasswordException();
				}
			}
		}

		/// <summary>
		/// Zipファイルのパラメータを取得
		/// </summary>
		/// <returns></returns>
		public static ZipToolCreateParam GetCreateParam932()
		{
			ZipToolCreateParam createParam = new ZipToolCreateParam();
			
			//日本語名の場合のエンコーディングを指定
			createParam.CodePage = 932;
			// With UseUnicode false, DNZipFile actually applies CodePage.
			createParam.UseUnicode = false;
			return createParam;
		}

		#endregion

		#region CreateZip

		/// <summary>
		/// デフォルトのZip圧縮ツールを返却します
		/// </summary>
		/// <returns></returns>
		public static IZipCreator CreateDefaultZipCreator(ZipToolCreateParam createParam)
		{
			return CreateDefaultFactory().CreateZipCreator(createParam);
		}

		/// <summary>
		/// デフォルトのZip解凍ツールを返却します
		/// </summary>
		/// <returns></returns>
		public static IZipExtractor CreateDefaultZipExtractor(string zipFileName, ZipToolCreateParam createParam)
		{
			return CreateDefaultFactory().CreateZipExtractor(zipFileName, createParam);
		}

		/// <summary>
		/// デフォルトのZip作成実装のFactoryを返却します
		/// </summary>
		/// <returns></returns>
		private static IZipToolFactory CreateDefaultFactory()
		{
			return new DNZipToolFactory();
		}
		#endregion

		#region InputStreamGetter
		/// <summary>
		/// Zipファイルがあるかを判定
		/// </summary>
		/// <param name="zipFileName"></param>
		/// <param name="createParam"></param>
		/// <returns></returns>
		public static bool IsZipFile(string zipFileName, ZipToolCreateParam createParam)
		{
			bool result;
			try
			{
				// Opening and immediately disposing the archive is the whole test; any exception,
				// including one for a missing file, yields false.
				using (DNZipFile.Read(zipFileName, createParam)) { }
				result = true;
			}
			catch
			{
				result = false;
			}
			return result;
		}


		public static Stream GetInputStream(string zipFileName, string entryName, ZipToolCreateParam createParam)
		{
			using (DNZipFile dnzipFile = DNZipFile.Read(zipFileName, createParam))
			{
				IZipEntry entry = dnzipFile.GetEntry(entryName);
				if (entry != null)
				{
					// The entry stream is a MemoryStream that is already filled, so it outlives
					// the disposed archive. A missing entry falls through to null.
					return entry.GetInputStream();
				}
			}
			return null;
		}

		public static Stream GetInputStream(string zipFileName, string entryName)
		{
			return GetInputStream(zipFileName, entryName, GetCreateParam932());
		}

		#endregion

		#region PathUtility
		public static void SplitPath(string zipFileEntry, out string filepath, out string entrypath)
		{
			// For example, "C:\a.zip!/dir/b.txt" finds the separator at index 8 and splits into
			// "C:\a.zip" and "dir/b.txt". Only the first separator is used, and an index of 0 or
			// -1 throws.
			int sepIndex = zipFileEntry.IndexOf(ZIP_SEPARATOR);

			if (sepIndex <= 0)
			{
				//! .zipを含まない、パスである場合はException
				throw new Exception("ZipEntryを含んだパスではありません");
			}

			filepath = zipFileEntry.Substring(0, sepIndex);
			entrypath = zipFileEntry.Substring(sepIndex + ZIP_SEPARATOR.Length);
		}

		public static string CombinPath(string filepath,	string entrypath)
		{
			// Inverse of SplitPath; neither part is checked for being empty.
			return filepath + ZIP_SEPARATOR + entrypath;
		}

		public static Stream GetInputStream(string zipFileEntry)
		{
			string zipfile;
			string entrypath;
			SplitPath(zipFileEntry, out zipfile, out entrypath);
			// Reads with the default code page 932 parameters.
			return GetInputStream(zipfile, entrypath);
		}

		public static bool IsZipFileEntryPath(string zipFileEntry)
		{
			// Uses the same rule as SplitPath, so a true result here means SplitPath accepts the
			// string.
			int sepIndex = zipFileEntry.IndexOf(ZIP_SEPARATOR);
			if (sepIndex <= 0)
			{
				//! .zipを含まない、パスである場合はfalse
				return false;
			}
			else
			{
				return true;
			}
		}
		#endregion

		#region MyBadPasswordException
		/// <summary>
		/// Zipパスワードが間違っていることを示すException
		/// 汎用的に使えるように、ライブラリのExceptionを
		/// 上位のレイヤーに返さない
		/// </summary>
		public class MyBadPasswordException : Exception
		{
			public MyBadPasswordException() { }
		}
		#endregion
	}
}
