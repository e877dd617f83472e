/// <summary>
/// Holds the identifier strings for achievements and leaderboards as public constants, one per
/// entry, with the kind of entry shown by the achievement_ or leaderboard_ prefix of each name. The
/// class has no methods or state; callers read these values wherever an identifier string is
/// expected.
/// </summary>
public static class GPGSIds
{
    /// <summary>
    /// Achievement and leaderboard entries are mixed rather than grouped, so look a constant up by
    /// name, not by position.
    /// </summary>
    public const string achievement_mrrmmmppphhh = "<achievement_mrrmmmppphhh_id>";
    public const string leaderboard_infinipuzzle__toggling_blockers = "<leaderboard_infinipuzzle__toggling_blockers_id>";
    public const string achievement_a_step_in_the_right_direction = "<achievement_a_step_in_the_right_direction_id>";
    public const string leaderboard_infinipuzzle__color_locks = "<leaderboard_infinipuzzle__color_locks_id>";
    public const string leaderboard_infinipuzzle__column_flipping = "<leaderboard_infinipuzzle__column_flipping_id>";
    public const string achievement_deep_one = "<achievement_deep_one_id>";
    public const string achievement_welcome_to_castle_terror_no_pets_allowed = "<achievement_welcome_to_castle_terror_no_pets_allowed_id>";
    public const string leaderboard_infinipuzzle__second_shot_pass_through = "<leaderboard_infinipuzzle__second_shot_pass_through_id>";
    public const string achievement_toastmaster = "<achievement_toastmaster_id>";
    public const string leaderboard_infinipuzzle__wildcards = "<leaderboard_infinipuzzle__wildcards_id>";
    /// <summary>
    /// Because these are const, their values are copied into every caller at compile time, so a
    /// changed value only takes effect where the callers are rebuilt.
    /// </summary>
    public const string leaderboard_infinipuzzle = "<leaderboard_infinipuzzle_id>";
    public const string achievement_dont_get_snooty = "<achievement_dont_get_snooty_id>";
    public const string leaderboard_infinipuzzle__row_shift = "<leaderboard_infinipuzzle__row_shift_id>";
    public const string achievement_thank_you_for_a_very_enjoyable_game = "<achievement_thank_you_for_a_very_enjoyable_game_id>";
    public const string leaderboard_infinipuzzle__double_shot = "<leaderboard_infinipuzzle__double_shot_id>";
    public const string achievement_one_apology_and_explanation_later = "<achievement_one_apology_and_explanation_later_id>";
    public const string achievement_remember_the_athenians = "<achievement_remember_the_athenians_id>";
    public const string achievement_crossing_the_rubicon = "<achievement_crossing_the_rubicon_id>";
    public const string leaderboard_infinipuzzle__staggered_locks = "<leaderboard_infinipuzzle__staggered_locks_id>";
    public const string leaderboard_infinipuzzle__sprouts = "<leaderboard_infinipuzzle__sprouts_id>";
    public const string achievement_adrenaline_rush = "<achievement_adrenaline_rush_id>";
    public const string achievement_off_with_his_head = "<achievement_off_with_his_head_id>";
    public const string achievement_heartbreaker = "<achievement_heartbreaker_id>";
    public const string leaderboard_completed_quests = "<leaderboard_completed_quests_id>";
    public const string achievement_orions_belt = "<achievement_orions_belt_id>";
    public const string leaderboard_infinipuzzle__countdown_blockers = "<leaderboard_infinipuzzle__countdown_blockers_id>";
    public const string achievement_deep_six = "<achievement_deep_six_id>";
    public const string achievement_my_darkest_hour = "<achievement_my_darkest_hour_id>";
    public const string achievement_big_cheese = "<achievement_big_cheese_id>";
    public const string achievement_stupid_lake = "<achievement_stupid_lake_id>";
    public const string achievement_sausage_not_good_frozen = "<achievement_sausage_not_good_frozen_id>";
    public const string leaderboard_marathon = "<leaderboard_marathon_id>";
    public const string achievement_go_deep = "<achievement_go_deep_id>";
    public const string leaderboard_heartbeat = "<leaderboard_heartbeat_id>";
    public const string achievement_overachiever = "<achievement_overachiever_id>";
    public const string leaderboard_overall = "<leaderboard_overall_id>";
    public const string leaderboard_infinipuzzle__shot_blockers = "<leaderboard_infinipuzzle__shot_blockers_id>";
    public const string achievement_one_groovy_explanation_later = "<achievement_one_groovy_explanation_later_id>";
}
