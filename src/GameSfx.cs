/*
 * Maps game events to named sound effects through static methods that call Sounds.inst.Play. Some
 * methods choose the sound from an argument: a match count, a bonus or item type, a cell flag or
 * an animation name. Any value not handled plays nothing. Callers need no instance, but
 * Sounds.inst must exist when a method is called.
 */
using UnityEngine;
using Match3;

public class GameSfx
{ 
    public static void SwapJewel(bool back)
    {
        // When back is true nothing plays; only the forward swap is heard.
        if (!back)
            Sounds.inst.Play("tile_swap");
	}
	public static void JewelFall()
    {
        Sounds.inst.Play("tile_fall");
    }
    public static void SpillField()
    {
        Sounds.inst.Play("level_failed_field_explosion");
    }
    public static void MatchJewel(int count)
    {
        // Exactly three tiles gives the plain collapse sound; every other count, such as four or
        // five, uses the bonus variant.
        if (count == 3)
            Sounds.inst.Play("tile_collapse");
        else
            Sounds.inst.Play("tile_collapse_and_bonus");
    }
    public static void ApplyBonus(BonusType bonusType)
    {
        // Bonus types without a case fall out of the switch and play nothing.
        switch (bonusType)
        {
            case BonusType.Bomb:
            case BonusType.Bomb2:
                Sounds.inst.Play("bonus_bomb");
                break;
            case BonusType.HLine:
            case BonusType.VLine:
            case BonusType.Cross:
                Sounds.inst.Play("bonus_line_collapse");
                break;
            case BonusType.Super:
                Sounds.inst.Play("bonus_firework");
                break;
        }
    }

    public static void UseItem(ItemManager.ItemType bonusType)
    {
        // Firework items share the sound of the Super bonus; Mix and any unlisted item type play
        // nothing.
        switch (bonusType)
        {
            case ItemManager.ItemType.Boer:
                Sounds.inst.Play("bonus_drill");
                break;
            case ItemManager.ItemType.Firework:
            case ItemManager.ItemType.FireworkGame:
                Sounds.inst.Play("bonus_firework");
                break;
            case ItemManager.ItemType.Broom:
                Sounds.inst.Play("bonus_sweep");
                break;

            case ItemManager.ItemType.Del:
                Sounds.inst.Play("bonus_mech_hand");
                break;
            case ItemManager.ItemType.Mix:
                break;
        }
    }

    public static void DamageTile(CellFlag flag)
    {
        // Damage covers only freeze and backing flags; the destroy switch below also handles brick
        // and box.
        switch (flag)
        {
            case CellFlag.Freeze:
            case CellFlag.Freeze2:
                Sounds.inst.Play("grid_break");
                break;

            case CellFlag.Backing:
            case CellFlag.Backing2:
                Sounds.inst.Play("cookie_pad_cracked");
                break;
        }
    }
    public static void DestroyTile(CellFlag flag)
    {
        // Freeze and backing sound the same whether damaged or destroyed.
        switch (flag)
        {
            case CellFlag.Freeze:
            case CellFlag.Freeze2:
                Sounds.inst.Play("grid_break");
                break;

            case CellFlag.Backing:
            case CellFlag.Backing2:
                Sounds.inst.Play("cookie_pad_cracked");
                break;

            case CellFlag.Brick:
            case CellFlag.Brick2:
                Sounds.inst.Play("cake_break");
                break;

            case CellFlag.Box:
                Sounds.inst.Play("big_pie_in_pieces");
                break;
        }
    }
    public static void MixField()
    {
        Sounds.inst.Play("bonus_shuffle");
    }
    public static void LadybugMove()
    {
        Sounds.inst.Play("beetle_move");
    }
    public static void LadybugDestroy()
    {
        Sounds.inst.Play("beetle_destroyed");
    }
    public static void PyramidPart()
    {
        Sounds.inst.Play("jelly_pyramid");
    }
    public static void SawWork()
    {
        Sounds.inst.Play("saw_working");
    }
    public static void StepInc()
    {
        Sounds.inst.Play("bonus_select_key_popup");
    }
    public static void LevelCompletePhase1()
    {
        Sounds.inst.Play("level_complete_phase1");
    }

    public static void GetStar()
    {
        
        Sounds.inst.Play("get_star");

    }

    public static void EndFirework()
    {
        Sounds.inst.Play("fireworks");
    }
    public static void IndiaManStep()
    {
        Sounds.inst.Play("indeaman_step");
    }
    public static void TotemStep()
    {
        Sounds.inst.Play("totem_step");
    }
    public static void RopeSqueak()
    {
        Sounds.inst.Play("rope_squeak");
    }

    public static void TurnsOver()
    {
        Sounds.inst.Play("turns_over");
    }

    public static void GrandmotherAnim(string anim)
    {
        // The animation name picks the sound; "kill" and any unlisted name play nothing.
        if (anim == "damage")
            Sounds.inst.Play("witch_got_hit");
        else if (anim == "knock")
            Sounds.inst.Play("witch_knocking");
        else if (anim == "step")
            Sounds.inst.Play("witch_use_magic");
        else if (anim == "kill")
        {
        }
    }
    public static void GirlAnim(string anim)
    {
        // Only "funny0" makes a sound; the blink, the idle and any other name stay silent.
        if (anim == "girl_eyes_blink")
        {

        }
        else if (anim == "idle0")
        {

        }
        else if (anim == "funny0")
        {
            Sounds.inst.Play("girl_funny");

        }
    }
    public static void BeeAppear()
    {
        Sounds.inst.Play("bee_appear");
    }

    public static void BeeFlyAway()
    {
        Sounds.inst.Play("bee_fly_away");
    }
    public static void BeeHop()
    {
        Sounds.inst.Play("bee_hop");
    }
}
