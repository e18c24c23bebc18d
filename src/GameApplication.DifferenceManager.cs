/*
 * Maps the build's tag string from GameApplication.Instance.appTag to an internal enum, and
 * exposes per-build feature flags and text keys. Every flag property builds a new list of allowed
 * tags on each read and returns whether the current tag is in it. The two key properties return a
 * default key and swap it only for cw_an. Nothing is cached: the tag is parsed again on every
 * access, so a change to the source string shows at the next read.
 */
using System.Collections.Generic;
using System;
using System.Linq;

public static class DifferenceManager
{
	enum eAppTag
	{
		/// <summary>
		/// Fallback when the tag string does not parse. It is in no list below, so every flag reads
		/// false and both keys keep their defaults.
		/// </summary>
		unknown,

		gu_ios,
		gu_an,
		ohayoo_cn,
		/// <summary>
		/// gu_us appears in no flag list, so on every flag it behaves like unknown.
		/// </summary>
		gu_us,
		gu_oppo,
		gu_vivo,
		gu_233qd,
		gu_4399,
		gu_hykb,
		gu_mi,
		gu_tap,
		gu_mmy,
		gu_an_233ml,
		cw_an,
		gu_an_pstg,
	}
	/// <summary>
	/// Parsing ignores case, so "GU_TAP" yields gu_tap and an unrecognised word yields unknown. A
	/// numeric string is also accepted as an enum value, e.g. "3" gives ohayoo_cn.
	/// </summary>
	private static eAppTag appTag => Enum.TryParse( GameApplication.Instance.appTag, true, out eAppTag enumValue ) ? enumValue : eAppTag.unknown;


	public static bool showTaptapLogo
	{
		get
		{
			var list = new List<eAppTag>();
			list.Add( eAppTag.gu_tap );
			return list.Contains( appTag );
		}
	}
	public static bool showSignature
	{
		get
		{
			var list = new List<eAppTag>();
			list.Add( eAppTag.gu_an );
			list.Add( eAppTag.ohayoo_cn );
			list.Add( eAppTag.gu_oppo );
			list.Add( eAppTag.gu_vivo );
			list.Add( eAppTag.gu_233qd );
			list.Add( eAppTag.gu_4399 );
			list.Add( eAppTag.gu_hykb );
			list.Add( eAppTag.gu_mi );
			list.Add( eAppTag.gu_tap );
			list.Add( eAppTag.gu_mmy );
			list.Add( eAppTag.gu_an_233ml );
			list.Add( eAppTag.cw_an );
			list.Add( eAppTag.gu_an_pstg );
			return list.Contains( appTag );
		}
	}
	public static bool showHealthTips
	{
		get
		{
			var list = new List<eAppTag>();
			list.Add( eAppTag.gu_oppo );
			list.Add( eAppTag.gu_vivo );
			list.Add( eAppTag.gu_233qd );
			list.Add( eAppTag.gu_4399 );
			list.Add( eAppTag.gu_hykb );
			list.Add( eAppTag.gu_mi );
			list.Add( eAppTag.gu_mmy );
			list.Add( eAppTag.cw_an );
			return list.Contains( appTag );
		}
	}
	public static bool showUserPrivacy
	{
		get
		{
			var list = new List<eAppTag>();
			list.Add( eAppTag.gu_ios );
			list.Add( eAppTag.gu_an );
			list.Add( eAppTag.gu_oppo );
			list.Add( eAppTag.gu_vivo );
			list.Add( eAppTag.gu_233qd );
			list.Add( eAppTag.gu_4399 );
			list.Add( eAppTag.gu_hykb );
			list.Add( eAppTag.gu_mi );
			list.Add( eAppTag.gu_tap );
			list.Add( eAppTag.gu_mmy );
			list.Add( eAppTag.gu_an_233ml );
			list.Add( eAppTag.cw_an );
			list.Add( eAppTag.gu_an_pstg );
			return list.Contains( appTag );
		}
	}
	public static bool showPrivacyAgree
	{
		get
		{
			var list = new List<eAppTag>();
			list.Add( eAppTag.gu_vivo );
			list.Add( eAppTag.gu_mmy );
			list.Add( eAppTag.gu_mi );
			list.Add( eAppTag.cw_an );
			return list.Contains( appTag );
		}
	}
	/// <summary>
	/// cw_an is the only tag that changes either key, and each key property checks it on its own.
	/// </summary>
	public static string userAgreementStringKey
	{
		get
		{
			var key = "@3015";
			if (appTag == eAppTag.cw_an)
			{
				key = "@3022";
			}
			return key;
		}
	}
	public static string privacyStringKey
	{
		get
		{
			var key = "@3014";
			if (appTag == eAppTag.cw_an)
			{
				key = "@3021";
			}
			return key;
		}
	}

	public static bool showSupportEmail
	{
		get
		{
			var list = new List<eAppTag>();
			list.Add( eAppTag.gu_an );
			list.Add( eAppTag.gu_oppo );
			list.Add( eAppTag.gu_vivo );
			list.Add( eAppTag.gu_233qd );
			list.Add( eAppTag.gu_4399 );
			list.Add( eAppTag.gu_hykb );
			list.Add( eAppTag.gu_tap );
			list.Add( eAppTag.gu_mmy );
			list.Add( eAppTag.gu_an_233ml );
			list.Add( eAppTag.cw_an );
			list.Add( eAppTag.gu_an_pstg );
			return list.Contains( appTag );
		}
	}
	public static bool showQuitButton
	{
		get
		{
			var list = new List<eAppTag>();
			list.Add( eAppTag.cw_an );
			return list.Contains( appTag );
		}
	}
}
