/// <summary>Sub-commands of the friend (various) custom message.</summary>
public enum CVariousSub
{
    FRIEND_ADD = 1,
    FRIEND_DEL,
    FRIEND_AGREE,
    FRIEND_DISAGREE,
    FRIEND_RECOMMEND,
    NEARBY_RECOMMEND,
    PLAYER_ONEKEYADD,
    PLAYER_SEND_GIFT,
    ENEMY_DEL,
    BLACKLIST_MOVEOUT,
}
