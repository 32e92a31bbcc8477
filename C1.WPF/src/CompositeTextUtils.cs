using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

#if C1WPF_NAMESPACE
namespace C1.WPF
#else
namespace Xceed.Wpf.Toolkit
#endif
{
	internal static class CompositeTextUtils
	{
		public static TextChangeInfo GetTextChange( IList<string> oldTextArr, IList<string> newTextArr, int cursorPosition )
		{
			var result = new TextChangeInfo();

			int oldTextLen = oldTextArr.Count;
			int newTextLen = newTextArr.Count;

			int matchLen = Math.Min( oldTextLen, newTextLen );
			int i = matchLen;

			// Find offset
			for( int j = 0; j < matchLen; j++ )
			{
				if( oldTextArr[ j ] != newTextArr[ j ] )
				{
					i = j;
					break;
				}
			}

			// Not changed at all...?
			if( i == oldTextLen && oldTextLen == newTextLen )
				return result;

			int matchLen2 = 0;
			// Find common tail match length
			if( i < oldTextLen )
			{
				for( int j = oldTextLen - 1, k = newTextLen - 1; j >= 0 && k >= 0; j--, k-- )
				{
					if( oldTextArr[ j ] != newTextArr[ k ] )
						break;
					matchLen2++;
				}
			}

			bool adjustOffset = false;
			if( oldTextLen <= newTextLen )
			{
				// Was close to undo but had some text removed from end
				if( i + matchLen2 > oldTextLen )
				{
					adjustOffset = true;
					matchLen2 = oldTextLen - i;
				}

				int addedLength = newTextLen - oldTextLen;
				int removedLength = oldTextLen - i - matchLen2;

				// Figure out insertion point
				result.Offset = i;
				result.AddedLength = addedLength + removedLength;
				result.RemovedLength = removedLength;

			}
			else
			{
				// Was close to undo but had some text removed from end
				if( i + matchLen2 > newTextLen )
				{
					adjustOffset = true;
					matchLen2 = newTextLen - i;
				}

				int removedLength = oldTextLen - newTextLen;
				int addedLength = oldTextLen - i - matchLen2;

				// Figure out insertion point
				result.Offset = i;
				result.AddedLength = addedLength - removedLength;
				result.RemovedLength = addedLength;


			}

			if( adjustOffset )
			{
				int k = cursorPosition - result.AddedLength;
				result.Offset = k;
			}

			return result;

		}


		public static IList<string> ConvertToSymbolList( string str )
		{
			bool isEmpty = string.IsNullOrEmpty( str );
			var list = new List<string>( isEmpty ? 0 : str.Length );
			if( isEmpty )
				return list;

			var textEnumerator = StringInfo.GetTextElementEnumerator( str );
			while( textEnumerator.MoveNext() )
			{
				list.Add( textEnumerator.GetTextElement() );
			}
			return list;
		}

		public static string ConvertSymbolListToString( IList<string> symbols )
		{
			var builder = new StringBuilder( symbols.Count );
			foreach( string s in symbols )
			{
				builder.Append( s );
			}
			return builder.ToString();
		}
	}
}
