/*
 * Each test rebuilds the example scene with Game.Build, drives it with Game.Run commands, then
 * checks component fields, reaching private ones through Game.Get and Game.Set. Engine, Time and
 * Input keep static state, so the assembly attribute turns off parallel runs, which would
 * otherwise share one scene. Each frame advances 0.02 s at timeScale 1, and the frame counts below
 * follow from that.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job through the scene the example builds, driven by its commands.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Looked up on every use, so after each Build it returns the new player.
    /// </summary>
    static Player Player => GameObject.Find("Player").GetComponent<Player>();
    /// <summary>
    /// Enemies are found by tag; EnemyPrefab gives each template a tag equal to its name.
    /// </summary>
    static Enemy[] Enemies(string tag) => Engine.All<Enemy>().Where(e => e.tag == tag).ToArray();
    static Vector2 Velocity(Component c) => c.GetComponent<Rigidbody2D>().velocity;
    /// <summary>
    /// Only the position changes; velocity stays as it was, and children move along.
    /// </summary>
    static void Put(Component c, float x, float y = 0) => c.transform.position = new Vector3(x, y);

    /// <summary>
    /// Stage 2 once the attack cooldown has passed: the player at x = 0 facing left, the walking and
    /// shooting enemies at the given x (15 keeps one out of play).
    /// </summary>
    static (Enemy walker, Enemy shooter) Scene(float walkerX, float shooterX)
    {
        Game.Build(2);
        // 30 frames of 0.02 s make 0.6 s.
        Game.Run("wait 30");
        Put(Player, 0);
        var (walker, shooter) = (Enemies("GEnemy")[0], Enemies("AEnemy")[0]);
        Put(walker, walkerX);
        Put(shooter, shooterX);
        return (walker, shooter);
    }

    [Fact]
    public void Stage1SpawnsEachKindUpToItsCountAndReplacesAKilledOne()
    {
        Game.Build(1);
        Game.Run("wait 5");
        var gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        // Get returns object, so the int[] stored by Build is cast back; index 0 is stage 1: 2
        // walkers and 1 shooter.
        var walkers = ((int[])Game.Get(gm, "Genemynum"))[0];
        Assert.Equal(walkers, Enemies("GEnemy").Length);
        Assert.Equal(((int[])Game.Get(gm, "Aenemynum"))[0], Enemies("AEnemy").Length);
        Assert.All(Enemies("GEnemy"), e => Assert.Equal(gm.gHp[0], e.maxhp));
        Assert.All(Enemies("AEnemy"), e => Assert.Equal(gm.sHP[0], e.maxhp));
        var killed = Enemies("GEnemy")[0];
        // Damage equal to the current HP kills the enemy.
        killed.OnDamaged(killed.Hp);
        // Destroy takes effect at the end of a frame, so two frames are enough for the dead walker
        // to leave the scene and be replaced.
        Game.Run("wait 2");
        Assert.Equal(walkers, Enemies("GEnemy").Length);
        Assert.DoesNotContain(killed, Enemies("GEnemy"));
    }

    [Fact]
    public void EscapePausesAndASecondEscapeResumes()
    {
        Game.Build(1);
        Game.Run("wait 5");
        Game.Run("esc");
        var walker = Enemies("GEnemy")[0];
        var x = walker.transform.position.x;
        // With timeScale 0 each frame's deltaTime is 0, Engine.Frame skips the physics step, and
        // the walker cannot move.
        Game.Run("wait 10");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(x, walker.transform.position.x);
        Game.Run("esc");
        Game.Run("wait 10");
        Assert.Equal(1, Time.timeScale);
        Assert.NotEqual(x, walker.transform.position.x);
    }

    [Fact]
    public void ShootingEnemyGainsSightAndFiresOnlyWithThePlayerInRange()
    {
        // The shooter at x = 9 is 9 from the player at x = 0, beyond its range of 5.
        var (_, shooter) = Scene(15, 9);
        // 110 frames make 2.2 s, longer than the Attackdelay of 2 set in Build.
        Game.Run("wait 110");
        Assert.False(shooter.Psight);
        Assert.Empty(Engine.All<Bullet>());
        // Measured from the shooter's current position, this puts the player 4 away, inside the
        // range of 5.
        Put(Player, shooter.transform.position.x - shooter.GetComponent<AEnemy>().range + 1);
        Game.Run("wait");
        Assert.True(shooter.Psight);
        Assert.NotEmpty(Engine.All<Bullet>());
    }

    [Fact]
    public void AttackMovesTheEnemyBarToHpOverMaximum()
    {
        var (walker, _) = Scene(-1.3f, 15);
        Game.Run("attack");
        Game.Run("wait");
        // Compared to three decimals; Atkdmg is 1 in Build.
        Assert.Equal((float)(walker.maxhp - Player.Atkdmg) / walker.maxhp, walker.GetComponent<EnemyHP_Bar>().hpbar.value, 3);
    }

    [Fact]
    public void HorizontalInputMovesAndTurnsThePlayerAtMostAtMaxSpeed()
    {
        Scene(15, 15);
        Game.Run("right 20");
        Assert.True(Player.Render.flipX);
        Assert.True(Player.transform.position.x > 1);
        // After 20 frames the speed is capped at exactly maxsp, 5.
        Assert.Equal(Player.maxsp, Velocity(Player).x);
        Game.Run("left 40");
        Assert.False(Player.Render.flipX);
        Assert.True(Player.transform.position.x < 0);
        Assert.Equal(-Player.maxsp, Velocity(Player).x);
    }

    [Fact]
    public void JumpLiftsOnceAndLandingClearsTheFlag()
    {
        Scene(15, 15);
        var animator = Player.GetComponent<Animator>();
        Game.Run("jump 10");
        Assert.True(animator.GetBool("Jump"));
        Assert.True(Player.transform.position.y > 0.5f);
        var rising = Velocity(Player).y;
        // A second press in the air gives no new lift: each frame gravity takes 9.81 × 0.02 =
        // 0.1962 off the vertical speed.
        Game.Run("jump");
        Assert.True(Velocity(Player).y < rising);
        Game.Run("wait 100");
        Assert.False(animator.GetBool("Jump"));
        // Resting on the ground, whose top is at y = -0.5, a 1-high box has its centre at y = 0.
        Assert.Equal(0, Player.transform.position.y, 2);
        // A jump whose top falls on a frame, where the vertical speed is 0 in the air.
        Player.jumpow = 9.81f * 0.02f * 30;
        Game.Run("jump 31");
        Assert.True(animator.GetBool("Jump"));
        Game.Run("jump");
        Assert.True(Velocity(Player).y < 0);
    }

    [Fact]
    public void GroundAttackHitsTheFacingSideOncePerCooldownAndKills()
    {
        var (walker, shooter) = Scene(-1.3f, -1.3f);
        var gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        // With HP equal to one hit, the shooter dies from this attack.
        shooter.Hp = Player.Atkdmg;
        Game.Run("attack");
        Assert.Equal(walker.maxhp - Player.Atkdmg, walker.Hp);
        Assert.True(walker.Psight);
        Assert.Empty(Enemies("AEnemy"));
        Assert.Equal(-1, gm.currenemynum_A);
        // One frame later, 0.02 s, is well within Atktime 0.5, so the walker takes no second hit.
        Game.Run("attack");
        Assert.Equal(walker.maxhp - Player.Atkdmg, walker.Hp);
    }

    [Fact]
    public void AttackInTheAirHitsHigherForDoubleDamage()
    {
        var (walker, _) = Scene(-1.3f, 15);
        // Three frames lift the player off the ground before the attack.
        Game.Run("jump 3");
        Game.Run("attack");
        Assert.Equal(walker.maxhp - 2 * Player.Atkdmg, walker.Hp);
        Game.Run("attack");
        Assert.Equal(walker.maxhp - 2 * Player.Atkdmg, walker.Hp);
    }

    [Fact]
    public void GuardPushesAWalkingEnemyAwayAndItsChaseResumes()
    {
        var (walker, _) = Scene(-1.3f, 15);
        var speed = walker.GetComponent<GEnemy>().MoveSpeed;
        // S is held for a single frame.
        Game.Run("guard");
        Assert.True(Velocity(walker).x < -speed);
        Assert.True(walker.Psight);
        Game.Run("wait 10");
        Assert.True(Velocity(walker).x < 0);
        Game.Run("wait 15");
        // After 25 frames in all, the walker is back at its MoveSpeed of 1.5.
        Assert.Equal(speed, Velocity(walker).x);
    }

    [Fact]
    public void PackIsPickedUpChargedAndThrownToKillAndHitTheWall()
    {
        var (walker, _) = Scene(15, 15);
        var bar = Player.packbar.Packbar;
        // Puts the player 0.7 from the pack at x = -8.7.
        Put(Player, -8);
        Game.Run("pack");
        Game.Run("wait");
        Assert.True(Player.pack);
        Assert.Empty(Engine.All<Pack>());
        // 50 frames are 1 s, so the charge is close to 1 and the bar is near 1 / maxcharge 3.
        Game.Run("wait 50");
        Assert.InRange(Player.chargepack, 0.9f, 1.1f);
        Assert.Equal(Player.chargepack / Player.maxcharge, bar.value, 3);
        Game.Run("pack");
        Assert.True(Player.pack);
        Game.Run("right");
        Game.Run("wait 100");
        Put(Player, 2);
        // Places the walker 3 ahead of the player, in the path of a pack thrown to the right.
        Put(walker, 5);
        Game.Run("pack");
        Assert.False(Player.pack);
        Assert.Equal(0, bar.value);
        var thrown = Engine.All<Pack>().Single();
        Assert.True(Velocity(thrown).x > 0);
        Game.Run("wait 50");
        Assert.Empty(Enemies("GEnemy"));
        Game.Run("wait 50");
        // The pack hits the wall at x = 10 within these frames.
        Assert.False(thrown.sub.activeSelf);
    }

    [Fact]
    public void TouchingAnEnemyOrBulletHurtsFor3sAndNoHpFreezesTheGame()
    {
        // Both boxes are 1 wide, so centres 0.9 apart overlap by 0.1 and touch on the first
        // physics step.
        var (walker, shooter) = Scene(0.9f, 15);
        Game.Run("wait");
        // Player HP goes from the 3 set in Build to 2.
        Assert.Equal(2, Game.Get(Player, "Hp"));
        Assert.Equal(8, Player.gameObject.layer);
        Assert.Equal(0.4f, Player.Render.color.a);
        Assert.True(Velocity(Player).x < 0);
        // Destroying the walker ends the contact so no second hit follows.
        Object.Destroy(walker.gameObject);
        // 155 frames are 3.1 s, past the 3 s named in the test.
        Game.Run("wait 155");
        Assert.Equal(1, Player.gameObject.layer);
        Assert.Equal(1, Player.Render.color.a);
        Game.Set(Player, "Hp", 1);
        // The bullet appears overlapping the player, who is back on layer 1, which still collides
        // with the bullet's layer 7.
        Object.Instantiate(shooter.GetComponent<AEnemy>().Bullet, Player.transform.position, Quaternion.identity);
        Game.Run("wait");
        Assert.Equal(0, Game.Get(Player, "Hp"));
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void WalkingEnemyTurnsAtTheEdgesAndChasesWithSight()
    {
        var (walker, _) = Scene(-6.95f, 15);
        var speed = walker.GetComponent<GEnemy>().MoveSpeed;
        Game.Run("wait 5");
        Assert.Equal(speed, Velocity(walker).x);
        Put(walker, 6.95f);
        Game.Run("wait 5");
        Assert.Equal(-speed, Velocity(walker).x);
        walker.Psight = true;
        Put(walker, -3);
        Game.Run("wait");
        Assert.Equal(speed, Velocity(walker).x);
    }

    [Fact]
    public void ShootingEnemyWalksTurnsAndFiresItsPatternsEveryDelay()
    {
        var (_, shooter) = Scene(15, -7.45f);
        var a = shooter.GetComponent<AEnemy>();
        Game.Run("wait 10");
        Assert.True(shooter.transform.position.x > -7.45f);
        Put(Player, -5);
        // High HP keeps stray bullets from ending the game during the count.
        Game.Set(Player, "Hp", 100);
        // Setting the delay to its full value and choosing pattern 1 makes the shooter fire in the
        // next frame.
        a.currdelay = a.Attackdelay;
        a.rand = 1;
        Game.Run("wait");
        var x = shooter.transform.position.x;
        Assert.Single(Engine.All<Bullet>());
        Assert.InRange(a.rand, 2, 3);
        Game.Run("wait 90");
        Assert.Single(Engine.All<Bullet>());
        a.rand = 2;
        Game.Run("wait 15");
        Assert.Equal(4, Engine.All<Bullet>().Count());
        a.rand = 3;
        Game.Run("wait 100");
        Assert.Equal(5, Engine.All<Bullet>().Count());
        Game.Run("wait 30");
        Assert.Equal(7, Engine.All<Bullet>().Count());
        Game.Run("wait 30");
        Assert.Equal(7, Engine.All<Bullet>().Count());
        // The shooter has not moved while firing these patterns.
        Assert.Equal(x, shooter.transform.position.x);
        // Start order on one object is not fixed: here AEnemy starts before Enemy.
        var late = new GameObject("AEnemy") { layer = 7 };
        late.AddComponent<SpriteRenderer>();
        var first = late.AddComponent<AEnemy>();
        late.AddComponent<Enemy>();
        late.AddComponent<EnemyHP_Bar>().hpbar = late.AddComponent<Slider>();
        Game.Run("wait");
        Assert.InRange(first.rand, 2, 3);
    }

    [Fact]
    public void SquareSpeedsUpAndABulletIsRemovedAtTheWall()
    {
        var (_, shooter) = Scene(15, 15);
        var square = Engine.All<square>().Single();
        var before = Velocity(square).x;
        Game.Run("wait 10");
        // The square has no collider and no gravity, and it gains exactly 1 of speed per frame
        // over 10 frames.
        Assert.Equal(before + 10, Velocity(square).x);
        var bullet = shooter.GetComponent<AEnemy>().Bullet;
        // A bullet at x = 0 stays still, clear of both walls.
        Object.Instantiate(bullet, new Vector3(0, 3), Quaternion.identity);
        // Contact starts once its centre passes x = 9.349 (0.65 half widths minus the 0.001
        // tolerance), 1.349 away at 0.06 per frame, about 23 frames, within the 30 run next.
        Object.Instantiate(bullet, new Vector3(8, 3), Quaternion.identity).GetComponent<Rigidbody2D>().velocity = new Vector2(3, 0);
        Game.Run("wait 30");
        Assert.Single(Engine.All<Bullet>());
    }
}
