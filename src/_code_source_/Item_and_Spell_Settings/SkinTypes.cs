/// <summary>Which skin set SkinSettings hands out.</summary>
public enum SkinOptionType { MENU, DIALOG, GAME }

/// <summary>Device memory tier used to choose a skin profile (lowest first).</summary>
public enum MemoryClass { LOW, MED, HIGH }
