/*
 * Reads a string one character at a time, with pushback. Characters returned through ungetChar
 * come back first, the latest one first, before reading continues at the cursor; initDataSource
 * resets the cursor and drops them.
 */
using System.Collections.Generic;

namespace JalsaLia.SolronorBase.Eval
{
	class CSolronorInputCharIt_CSolronorString : ICSolronorInputCharIt_CSolronorString
	{
		public CSolronorInputCharIt_CSolronorString()
			:
			this(string.Empty)
		{
		}

		public CSolronorInputCharIt_CSolronorString(string src)
		{
			initDataSource(src);
		}

		~CSolronorInputCharIt_CSolronorString() { }

		public void initDataSource(string src)
		{
			// src must not be null, or ToCharArray throws.
			m_Src = src.ToCharArray();
			m_Csr = 0;
			m_CharStack = new Stack<char>();
		}

		public bool getChar(out char ch)
		{
			if (m_CharStack.Count == 0)
			{
				// At the end of the string this returns false and sets ch to '\0'.
				return readChar(out ch);
			}
			else
			{
				ch = m_CharStack.Pop();
				return true;
			}
		}

		public bool ungetChar(char ch)
		{
			// Any character can be pushed, not only one that was read.
			m_CharStack.Push(ch);
			return true;
		}

		protected bool readChar(out char ch)
		{
			if (m_Csr < m_Src.Length)
			{
				ch = m_Src[m_Csr++];
				return true;
			}

			ch = '\0';
			return false;
		}

		protected char[] m_Src;
		protected int m_Csr;
		protected Stack<char> m_CharStack;
	};
}
