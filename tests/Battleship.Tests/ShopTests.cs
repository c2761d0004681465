/*
 * Exercises the shop, commander selection and arena selection through scripted Play sessions. The
 * tests check that buying a locked commander or arena is declined with PaymentDeclined and leaves
 * the item locked. They also check that a product id passed to Play.OnMainMenu shows as owned and
 * can be equipped. Expected prices are read from IAPController's localized metadata rather than
 * written as literals. Button checks go through Buttons, which looks only at the screen text after
 * "buttons:", so labels with similar names do not match.
 */
using System.Text.RegularExpressions;
using Battleship;
using Battleship.UI.MenuSystem;
using FENLEREN.Purchasing;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Battleship.Tests
{
    /// The shop and purchases through the billing stand-in (every purchase unpaid); the choice of commander and arena.
    [Collection("Engine")]
    public class ShopTests
    {
        static string Price(string productId)
        {
            // The price string built from the product's metadata is what the PriceLabel lines are
            // compared against.
            return IAPController.Instance.GetLocalizedPriceString(IAPController.Instance.GetProductMetadata(productId));
        }

        static string Buttons(Play play)
        {
            // Takes the text after the first "buttons:" and throws when the screen lists none.
            return play.Screen.Split("buttons:")[1];
        }

        [Fact]
        public void ShopTabsListProductsWithStorePricesAndAPurchaseComesBackUnpaid()
        {
            Play play = Play.OnMainMenu().Run("press OnShopClicked", "wait 1");
            Assert.Equal("menus: ShopMenu", play.Menus);
            Assert.StartsWith("$", Price("deal_gamepass"));
            Assert.Contains("PriceLabel: " + Price("deal_gamepass"), play.Screen);
            Assert.Contains("DescriptionLabel: Queens pack", play.Screen);

            play.Run("tap CommandersTab");
            Assert.Contains("CommanderNameLabel: NPL", play.Screen);
            Assert.Contains("PriceLabel: " + Price("commander_vik"), play.Screen);
            play.Run("press OnPuchaseButtonPressed", "wait 1");
            // A declined purchase must leave both the reason line and the shop's failure line in
            // the output.
            Assert.Contains("Purchase 'commander_vik' failed. Reason: 'PaymentDeclined'", play.Output.ToString());
            Assert.Contains("Failed to purchase shop entry commander_vik", play.Output.ToString());

            // After switching tabs and back, the commander still shows its price and purchase
            // button and no Owned label, so the failed purchase granted nothing.
            play.Run("tap ArenasTab", "tap CommandersTab");
            Assert.Contains("PriceLabel: " + Price("commander_vik"), play.Screen);
            Assert.DoesNotContain("OwnedLabel", play.Screen);
            Assert.Contains("PurchaseButton", Buttons(play));
        }

        [Fact]
        public void PurchasesFromCommanderAndArenaSelectionFail()
        {
            // Index 3 selects the locked VIK commander in this run.
            Play play = Play.OnMainMenu().Run("press OnCommanderSelectionClicked", "wait 1", "press SetSelectedIndex 3");
            Assert.Contains("CommanderNameLabel: VIK", play.Screen);
            play.Run("press OnPurchaseButtonPressed", "wait 1");
            Assert.Contains("Purchase 'commander_vik' failed. Reason: 'PaymentDeclined'", play.Output.ToString());
            Assert.Contains("PurchaseCommanderButton", Buttons(play));
            Assert.DoesNotContain("CommanderChangeButton", Buttons(play));

            // Solo play, then commanders mode, then index 4 reaches the locked Strait of Gibraltar
            // arena.
            play.Run("press OnBackPressed", "wait 1", "press OnSoloPlayClicked", "wait 1", "press OnCommanderModeSelected", "wait 1",
                "press SetSelectedIndex 4");
            Assert.Contains("ArenaNameLabel: Strait of Gibraltar", play.Screen);
            play.Run("press OnPurchaseButtonClicked", "wait 1");
            Assert.Contains("Purchase 'arena_straitofgibraltar' failed. Reason: 'PaymentDeclined'", play.Output.ToString());
            Assert.Contains("PurchaseButton", Buttons(play));
            Assert.DoesNotContain("SelectArenaButton", Buttons(play));

            // The lobby offers the locked commander's purchase, not Ready.
            play.Run("press SetSelectedIndex 0", "press OnArenaSelectedClicked", "wait 1", "press SetSelectedIndex 3");
            Assert.Contains("CommanderNameLabel: VIK", play.Screen);
            play.Run("press OnPurchaseButtonClicked", "wait 1");
            // The count of 2 includes the failure from commander selection, so the lobby attempt
            // added exactly one.
            Assert.Equal(2, Regex.Matches(play.Output.ToString(), "Purchase 'commander_vik' failed").Count);
            Assert.Contains("PurchaseCommanderButton", Buttons(play));
            Assert.DoesNotContain("ReadyButton", Buttons(play));
        }

        [Fact]
        public void EquippedFreeCommanderIsSavedAndShownOnMainMenu()
        {
            Play play = Play.OnMainMenu().Run("press OnCommanderSelectionClicked", "wait 1", "press SetSelectedIndex 3");
            Assert.Contains("PurchaseCommanderButton", Buttons(play));
            // The locked commander's change button is hidden, so its handler is refused and nothing is equipped.
            play.Run("press OnChangeButtonPressed", "press OnBackPressed", "wait 1");
            // The hidden button's handler is refused and logged, so the default ENG stays
            // equipped.
            Assert.Contains("? OnChangeButtonPressed: its button is hidden or disabled", play.Output.ToString());
            Assert.Equal("ENG", AppController.Instance.User.equipedCommanderId);

            play.Run("press OnCommanderSelectionClicked", "wait 1");

            // Index 1 is IGN, a free commander, so its change button works and replaces ENG.
            play.Run("press SetSelectedIndex 1", "press OnChangeButtonPressed", "press OnBackPressed", "wait 1");
            Assert.Equal("menus: MainMenu", play.Menus);
            Assert.Equal("IGN", AppController.Instance.User.equipedCommanderId);
            // The main menu shows the equipped commander's base sprite, and the restart below must
            // keep it.
            Assert.Equal("IGN_BASE", _MainMenuCommander());

            new Play(play.SaveFolder).Run("wait 8");
            Assert.Equal("IGN_BASE", _MainMenuCommander());
        }

        [Fact]
        public void CommanderBoughtThroughTheStoreIsOwnedInTheShopAndCanBeEquipped()
        {
            // The product passed to OnMainMenu shows as owned: the price reads Owned and no
            // purchase button is offered.
            Play play = Play.OnMainMenu("commander_vik").Run("press OnShopClicked", "wait 1", "tap CommandersTab");
            Assert.Contains("CommanderName: VIK", play.Screen);
            Assert.Contains("PriceLabel: Owned", play.Screen);
            Assert.Contains("OwnedLabel: Owned", play.Screen);
            Assert.DoesNotContain("PurchaseButton", Buttons(play));

            play.Run("press OnBackPressed", "wait 1", "press OnCommanderSelectionClicked", "wait 1", "press SetSelectedIndex 2");
            Assert.Contains("CommanderNameLabel: VIK", play.Screen);
            // Because VIK is owned here, the change press equips it.
            play.Run("press OnChangeButtonPressed", "press OnBackPressed", "wait 1");
            Assert.Equal("VIK", AppController.Instance.User.equipedCommanderId);

            // Only the product bought is owned.
            Assert.False(Utils.CheckIapOwned("commander_npl"));
        }

        static string _MainMenuCommander()
        {
            MainMenu menu = UnityEngine.Object.FindObjectOfType<MainMenu>();
            // The sprite on the child image named Commander shows which commander the main menu
            // displays. First throws if that child is missing.
            return menu.GetComponentsInChildren<Image>().First(i => i.gameObject.name == "Commander").sprite.name;
        }
    }
}
