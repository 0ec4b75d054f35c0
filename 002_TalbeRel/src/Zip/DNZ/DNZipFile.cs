/*
 * Adapts the DotNetZip ZipFile class to the IZipCreator and IZipExtractor contracts. The public
 * constructor starts an empty archive for writing, and Read opens an existing file. Both paths go
 * through the private constructor, which applies the entry-name encoding and the password from
 * ZipToolCreateParam. Entries are wrapped in the private DNZipEntry class, whose streams are
 * copied fully into memory. This object owns the wrapped ZipFile, and Dispose releases it and sets
 * it to null, so later calls fail.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Ionic.Zip;
using TalbeRel.IO;
using Ionic.Crc;

namespace TalbeRel.Zip.DNZ
{
	public class DNZipFile : IZipCreator, IZipExtractor
	{
		#region Private Members
		private ZipFile _zf = null;
		private bool disposed = false;

		#endregion

		#region Private Methods
		/// <summary>
		/// Returns null when the parameter is null or UseUnicode is set, which leaves the library
		/// default in place. Otherwise it returns the encoding for CodePage, for example 932.
		/// </summary>
		private static Encoding GetEncoding( ZipToolCreateParam createParam )
		{
			Encoding encoding = null;
			if (createParam != null)
			{
				if (!createParam.UseUnicode)
				{
					encoding = Encoding.GetEncoding(createParam.CodePage);
				}
			}
			return encoding;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Zipファイル(存在する)を読み込み用として開く
		/// </summary>
		/// <param name="zipFileName"></param>
		/// <param name="createParam"></param>
		/// <returns></returns>
		public static DNZipFile Read( string zipFileName, ZipToolCreateParam createParam )
		{
			ZipFile zf = null;
			Encoding encoding = GetEncoding( createParam );
			if (encoding != null)
			{
				// Passing the encoding at read time lets non-Unicode entry names be decoded with
				// the chosen code page.
				zf = ZipFile.Read(zipFileName, new ReadOptions { Encoding = encoding });
			}
			else {
				zf = ZipFile.Read(zipFileName);
			}
			return new DNZipFile(zf, createParam);
		}
		#endregion

		#region Construction/Distraction

		/// <summary>
		/// DNZipFileオブジェクトの作成(新規作成：書き込み用)
		/// </summary>
		/// <param name="createParam"></param>
		public DNZipFile(ZipToolCreateParam createParam) : this (new ZipFile(), createParam) { }

		private DNZipFile(ZipFile zfo, ZipToolCreateParam createParam)
		{
			if (zfo == null)
			{
				throw new ArgumentNullException("ZipFile");
			}
			this._zf = zfo;

			Encoding encoding = GetEncoding(createParam);

			if(encoding != null){
				_zf.ProvisionalAlternateEncoding = encoding;
			}

			// A null or empty password leaves the ZipFile's password untouched.
			if (createParam != null && !string.IsNullOrEmpty(createParam.Password))
			{
				_zf.Password = createParam.Password;
			}
		}

		/// <summary>
		/// The finalizer passes false, so it never touches _zf; only an explicit Dispose releases
		/// the archive.
		/// </summary>
		~DNZipFile()
		{
			Dispose(false);
		}


		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing) { 
					// Dispose managed resources.
					if (_zf != null)
					{
						this._zf.Dispose();
						this._zf = null;
					}
				}
				// Note disposing has been done.
				disposed = true;
			}
		} 

		public void Dispose()
		{
			Dispose(true);
		}
		#endregion

		#region IZipCreator メンバ
		public void AddItem(string addFileOrDirectoryName)
		{
			AddItem(addFileOrDirectoryName, string.Empty);
		}
		public void AddItem(string addFileOrDirectoryName, string directoryPathInArchive)
		{
			_zf.AddItem(addFileOrDirectoryName, directoryPathInArchive);
		}
		public void Save(string fileName)
		{
			// Refuses to overwrite an existing file, unlike ExtractAll, which overwrites silently.
			if (File.Exists(fileName))
			{
				throw new Exception(fileName + "は既に存在するため作成できません。");
			}
			// Any failure while creating the parent directory is swallowed; Save still runs and
			// reports its own error.
			try
			{
				string dir = Path.GetDirectoryName(fileName);
				if (!string.IsNullOrEmpty(dir))
				{
					if (!Directory.Exists(dir))
					{
						Directory.CreateDirectory(dir);
					}
				}
			}
			catch{
				// そのまま保存を実行して、エラーが発生したら呼んだ側に返す
			}
			_zf.Save(fileName);
		}
		#endregion


		#region IZiExtractor メンバ

		public bool ExistEntry(string name)
		{
			return this._zf.ContainsEntry(name);
		}

		/// <summary>
		/// Returns null rather than throwing when the name is absent, and builds a new wrapper on
		/// each call.
		/// </summary>
		public IZipEntry GetEntry(string name)
		{
			if (ExistEntry(name))
			{
				return new DNZipEntry(_zf[name]);
			}
			else{
				return null;
			}
		}

		public IZipEntry[] Entries
		{
			get {
				// Builds a fresh wrapper array on every access.
				List<DNZipEntry> entryList = new List<DNZipEntry>();
				foreach(ZipEntry ze in _zf.Entries){
					entryList.Add(new DNZipEntry(ze));
				}
				return entryList.ToArray();
			}
		}

		public void ExtractAll(string path)
		{
			this._zf.ExtractAll(path, ExtractExistingFileAction.OverwriteSilently);
		}

		#endregion


		private class DNZipEntry : IZipEntry
		{
			private ZipEntry _ze = null;
			public DNZipEntry(ZipEntry ze)
			{
				_ze = ze;
			}


			#region IZipEntry メンバ

			public string FileName
			{
				get { return _ze.FileName; }
			}

			public bool IsDirectory
			{
				get { return _ze.IsDirectory; }
			}

			public DateTime LastModified
			{
				get { return _ze.LastModified; }
			}

			public Stream GetInputStream()
			{
				// 一度、メモリストリームに読み込んで、シーク位置を先頭に戻して返す
				MemoryStream ms = new MemoryStream();

				// The library reader is closed here, so the returned MemoryStream does not depend
				// on the archive staying open.
				using (CrcCalculatorStream crcStream = _ze.OpenReader())
				{
					IOUtils.CopyStream(crcStream, ms);
				}
				ms.Seek(0, SeekOrigin.Begin);
				return ms;
			}

			#endregion
		}
	}
}
