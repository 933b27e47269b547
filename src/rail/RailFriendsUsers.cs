/*
 * Plain data classes for user invitations, invite results and user info lists. The result classes
 * derive from EventBase, and their reference and list fields are created at construction so they
 * start non-null.
 */
using System.Collections.Generic;

namespace rail
{
	public class RailInviteOptions
	{
		public string additional_message;
		public uint expire_time;
		public EnumRailUsersInviteType invite_type;

		public bool need_respond_in_game;
	}

	public class RailUsersCancelInviteResult : EventBase
	{
		public EnumRailUsersInviteType invite_type;
	}

	public class RailUsersGetInviteDetailResult : EventBase
	{
		public string command_line;
		public EnumRailUsersInviteType invite_type;
		public RailID inviter_id = new RailID();
	}

	public class RailUsersGetUserLimitsResult : EventBase
	{
		public RailID user_id = new RailID();
		/// <summary>
		/// Can hold several limits for the single user_id above.
		/// </summary>
		public List<EnumRailUsersLimits> user_limits = new List<EnumRailUsersLimits>();
	}

	// support multi-users info
	public class RailUsersInfoData : EventBase
	{
		/// <summary>
		/// One event can carry personal info for many users.
		/// </summary>
		public List<PlayerPersonalInfo> user_info_list = new List<PlayerPersonalInfo>();
	}

	public class RailUsersInviteJoinGameResult : EventBase
	{
		public EnumRailUsersInviteResponseType response_value;
		public EnumRailUsersInviteType invite_type;
		public RailID invitee_id = new RailID();
	}

	public class RailUsersInviteUsersResult : EventBase
	{
		public EnumRailUsersInviteType invite_type;
	}

	public class RailUsersNotifyInviter : EventBase
	{
		public RailID invitee_id = new RailID();
	}

	/// <summary>
	/// Pairs the response with the RailInviteOptions of the invitation being answered and with the
	/// inviter's RailID.
	/// </summary>
	public class RailUsersRespondInvation : EventBase
	{

		public EnumRailUsersInviteResponseType response;

		public RailInviteOptions original_invite_option = new RailInviteOptions();
		public RailID inviter_id = new RailID();
	}
} // namespace rail
