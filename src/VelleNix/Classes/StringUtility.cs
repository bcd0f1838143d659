/*
 * Null-tolerant equality helpers: two nulls count as equal and one null as unequal. Otherwise the
 * values' own comparison decides.
 */
using System;

namespace VelleNix.Classes
{
	public class StringUtility
	{
		public static bool CompareObject( object pObjectA, object pObjectB )
		{
			if( pObjectA == null && pObjectB == null )
				return true;
			else
				if( pObjectA != null && pObjectB != null )
					return pObjectA.Equals( pObjectB );
				else
					return false;
		}
		/// <summary>
		/// Compares text forms, so the integer 5 and the string "5" count as equal.
		/// </summary>
		public static bool CompareOBS( object pObjectA, object pObjectB )
		{
			if( pObjectA == null && pObjectB == null )
				return true;
			else
				if( pObjectA != null && pObjectB != null )
					return pObjectA.ToString().Equals( pObjectB.ToString() );
				else
					return false;
		}
		public static bool CompareString( string pStringA, string pStringB )
		{
			if( pStringA == null && pStringB == null )
				return true;
			else
				if( pStringA != null && pStringB != null )
					return pStringA.Equals( pStringB );
				else
					return false;
		}
		/// <summary>
		/// True for null or for any object whose ToString returns an empty string.
		/// </summary>
		public static bool IsNullOrEmpty(object pObject)
		{
			return (pObject == null || String.IsNullOrEmpty(pObject.ToString()));
		}
	}
}
