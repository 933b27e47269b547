using System.Collections.Generic;

namespace rail
{
	// Spacework filter option, used to filter find spaceworks
	public class RailSpaceWorkFilter
	{
		/// <summary>
		/// Every list starts empty rather than null, so callers can add entries straight away; only
		/// the search text in the next type starts null.
		/// </summary>
		public List<EnumRailWorkFileClass> classes = new List<EnumRailWorkFileClass>();
		public List<EnumRailSpaceWorkType> type = new List<EnumRailSpaceWorkType>();
		public List<RailID> collector_list = new List<RailID>();
		public List<RailID> subscriber_list = new List<RailID>();
		public List<RailID> creator_list = new List<RailID>();
	}

	// Spacework search option, use for search spaceworks
	public class RailSpaceWorkSearchFilter
	{
		public string search_text;
		public List<string> excluded_tags = new List<string>();
		public List<string> required_tags = new List<string>();
	}

	// Spacework sync progress description, used to notify how is syncing
	public class RailSpaceWorkSyncProgress
	{
		/// <summary>
		/// Byte counts are unsigned 64-bit, so totals above 4 GB fit without overflow.
		/// </summary>
		public float progress;
		public ulong finished_bytes;
		public ulong total_bytes;
		public EnumRailSpaceWorkSyncState current_state;
	}

	// Spacework update option, used to changed the spacework's data
	public class RailSpaceWorkUpdateOptions
	{
		/// <summary>
		/// All options default to false, so a new instance asks for nothing extra.
		/// </summary>
		public bool with_my_vote;
		public bool with_vote_detail;
		public bool with_metadata;
		public bool with_detail;

		public bool check_has_subscribed;
		public bool check_has_favorited;
	}

	public class RailSpaceWorkVoteDetail
	{
		public EnumRailSpaceWorkVoteValue vote_value;
		public uint voted_players;
	}

	public class SpaceWorkID
	{
		public ulong id_;
	}

	// async result service
	public class SyncSpaceWorkResult : EventBase
	{
		/// <summary>
		/// Created with the result, so the id is never null on a fresh event.
		/// </summary>
		public SpaceWorkID id = new SpaceWorkID();
	}
} // namespace rail
