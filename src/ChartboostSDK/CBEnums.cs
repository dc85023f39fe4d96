/*
 * Enums for Chartboost click errors, status bar behavior and level types; the level types are
 * numbered from 1.
 */
namespace ChartboostSDK {
	public enum CBClickError { UriInvalid, UriUnrecognized, AgeGateFailure, Internal };
	public enum CBStatusBarBehavior { Ignore, RespectButtons, Respect };
	public enum CBLevelType { HIGHEST_LEVEL_REACHED = 1, CURRENT_AREA, CHARACTER_LEVEL, OTHER_SEQUENTIAL, OTHER_NONSEQUENTIAL };
}
