/*
 * Checks the game rules that need no running match: how raw weapon stats map to damage, reach,
 * firing period, spread angle, burst timing and range per weapon type; how an ammo stat or perk
 * level turns into extra rounds per gun; how many rounds an ammo box holds; and how the object
 * pool recycles pickups.
 */
using UnityEngine;
using Xunit;

/// <summary>The match rules J16 and J17 rest on: weapon stats, ammo capacity bonuses, pickup pooling.</summary>
public class MatchRulesTests : GameTest
{
    [Fact]
    public void WeaponStatsMapOntoEachTypesRangeClampedAtTheEnds()
    {
        // For a heavy weapon a stat of 5 gives 0.3 and 25 gives 0.5, while -3 is clamped to 0.1,
        // the bottom of the range.
        Assert.Equal(0.3f, Weapon.ActualDamage(5f, Weapon.Type.HEAVY, 1), 4);
        Assert.Equal(0.5f, Weapon.ActualDamage(25f, Weapon.Type.HEAVY, 1), 4);
        Assert.Equal(0.1f, Weapon.ActualDamage(-3f, Weapon.Type.HEAVY, 1), 4);
        // Reach and angle belong to their own types only: a light weapon gets no melee reach and a
        // melee weapon no spread angle.
        Assert.Equal(1.6f, Weapon.ActualMeleeReach(4f, Weapon.Type.MELEE), 4);
        Assert.Equal(0f, Weapon.ActualMeleeReach(4f, Weapon.Type.LIGHT));
        // A higher rate stat gives a shorter period between shots.
        Assert.True(Weapon.ActualPeriod(10f, Weapon.Type.HEAVY) < Weapon.ActualPeriod(0f, Weapon.Type.HEAVY));
        Assert.Equal(5f, Weapon.ActualAngle(5f, Weapon.Type.HEAVY), 4);
        Assert.Equal(0f, Weapon.ActualAngle(5f, Weapon.Type.MELEE));
        // Bursts: the first shot of a light burst waits five periods, the others one.
        Assert.Equal(0.5f, Weapon.BurstPeriod(0.1f, Weapon.Type.LIGHT, 3, 0), 4);
        Assert.Equal(0.1f, Weapon.BurstPeriod(0.1f, Weapon.Type.LIGHT, 3, 4), 4);
        // For a medium gun with a 0.6 period, a burst's second shot still comes 0.1 after the one
        // before.
        Assert.Equal(0.1f, Weapon.BurstPeriod(0.6f, Weapon.Type.MEDIUM, 3, 1), 4);
        Assert.Equal(17f, Weapon.ActualRange(Weapon.Type.LIGHT));
    }

    [Fact]
    public void AmmoCapacityGrowsWithThePerkLevelAndAnyPositiveStatGivesAtLeastOneOfEach()
    {
        int smg, shotgun, rifle;
        Weapon.ActualCapacityBonuses(3f, out smg, out shotgun, out rifle);
        Assert.Equal((15, 1, 8), (smg, shotgun, rifle));
        Weapon.ActualCapacityBonuses(0.5f, out smg, out shotgun, out rifle);
        Assert.Equal((2, 1, 1), (smg, shotgun, rifle));  // 2.5 rounds to even; the shotgun and rifle 0s become 1
        // A zero stat gives no rounds at all, so the at-least-one rule applies only to a positive
        // stat.
        Weapon.ActualCapacityBonuses(0f, out smg, out shotgun, out rifle);
        Assert.Equal((0, 0, 0), (smg, shotgun, rifle));

        // The ammo perk (levels 0..5, capped) feeds the capacity stat.
        Assert.Equal(0f, Clothing.CapacityBonus(0));
        Assert.Equal(3f, Clothing.CapacityBonus(5));
        // Levels above 5 are capped, so level 9 gives the same 3 as level 5.
        Assert.Equal(3f, Clothing.CapacityBonus(9));
        Weapon.ActualCapacityBonuses(Clothing.CapacityBonus(5), out smg, out shotgun, out rifle);
        Assert.Equal((15, 1, 8), (smg, shotgun, rifle));

        Assert.Equal(15, AmmoPickup.AmmoAmount(Weapon.Type.LIGHT));
        Assert.Equal(5, AmmoPickup.AmmoAmount(Weapon.Type.HEAVY));
        Assert.Equal(0, AmmoPickup.AmmoAmount(Weapon.Type.MELEE));
    }

    [Fact]
    public void APooledPickupIsReusedAfterDestroyPooledAndAnUnpooledOneIsDestroyed()
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/HealthPickup");
        GameObject first = ObjectPoolManager.CreatePooled(prefab, Vector3.one, Quaternion.identity);
        Assert.True(first.activeSelf);

        ObjectPoolManager.DestroyPooled(first);
        ObjectPoolManager.DestroyPooled(first);  // a second recycle must not queue it twice
        Assert.False(first.activeSelf);
        // The recycled object is handed out again, and since the pool holds it only once, the next
        // request builds a new one.
        GameObject second = ObjectPoolManager.CreatePooled(prefab, Vector3.zero, Quaternion.identity);
        GameObject third = ObjectPoolManager.CreatePooled(prefab, Vector3.zero, Quaternion.identity);
        Assert.Same(first, second);
        Assert.NotSame(second, third);
        Assert.True(second.activeSelf);

        // A null prefab yields null instead of an object.
        Assert.Null(ObjectPoolManager.CreatePooled(null, Vector3.zero, Quaternion.identity));
        GameObject loose = new GameObject("loose");
        // An object that never came from the pool is destroyed, and Unity finishes that only after
        // a frame, hence the frame before the check.
        ObjectPoolManager.DestroyPooled(loose);
        EngineHost.RunFrames(1);
        Assert.True(loose == null);
    }
}
