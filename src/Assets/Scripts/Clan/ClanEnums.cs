// Role of a clan member (server role id)
public enum ClanRank { Member = 1, Elder = 2, CoLeader = 3, Admin = 4 }

// Which clan a clan window shows
public enum ClanViewType { MyClan, Preview }

// Buttons shown in the clan window
public enum EditMode { Simple, Admin }

// How a clan takes new members (0 is "all" in the search)
public enum JoinType { Open = 1, Invitations = 2, Closed = 3 }

// How a list card is drawn
public enum ListMemberType { Normal = 1, Self = 2 }
