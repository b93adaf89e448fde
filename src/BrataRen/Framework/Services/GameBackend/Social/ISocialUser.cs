/*
 * Describes a social network user: two ids and a network type, plus name, avatar URL, online and
 * invited flags, and a string-to-string data map.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.GameBackend.Social
{
	public interface ISocialUser
	{
		String Id {
			get;
			set;
		}
		
		String SocialNetworkUserId {
			get;
			set;
		}
		
		String SocialNetworkType {
			get;
			set;
		}

		bool IsOnline {
			get;
			set;
		}
		
		String Name {
			get;
			set;
		}

		String AvatarUrl {
			get;
			set;
		}

		bool IsInvited {
			get;
			set;
		}

		 IDictionary<string, string> Data {
			get;
			set;
		}
	}
}
