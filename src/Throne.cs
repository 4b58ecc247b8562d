/// <summary>A throne: creatures sleeping at it use their "sleep-throne" animation.</summary>
public class Throne : SpecialWalls
{
}
