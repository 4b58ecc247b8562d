/// <summary>
/// A filter over monster types, e.g. which forms a polymorph may choose.
/// </summary>
public delegate bool EvaluateMonsterType(MonsterType m);
