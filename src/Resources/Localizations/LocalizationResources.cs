/*
 * Holds the game's English interface, notification, credit and story text as public string fields
 * and four string arrays on one class. There is no constructor and no method, so the field
 * initializers are the only source of values, and each new instance gets its own copy of every
 * field and its own story arrays. The fields are not readonly, so any code that holds an instance
 * can replace a value. Some strings carry .NET composite-format slots such as {0}, others carry
 * bracket tokens such as [Level], and some are sentence fragments that read correctly only next to
 * a neighbouring field or a value added outside the string.
 */
using System;
using System.Linq;
/// <summary>
/// With no members other than fields, instances differ only after code assigns to them; two fresh
/// instances hold equal text but separate array objects.
/// </summary>
public class LocalizationResources
{
	/// <summary>
	/// The Info fields come in threes for each challenge kind: a name line, a longer line whose
	/// field name ends in Detail, and a terse Briefing. The five kinds are Sand, BringDown,
	/// MoveScore, TimeScore and Order, and the Fail block below covers the same five.
	/// </summary>
	public string InfoSand =  "This is a Sand Challenge.";
	public string InfoSandDetail = "Clear all the sand and reach the target score to complete the level.";
	public string InfoSandBriefing = "Clear all the sand!";
	
	/// <summary>
	/// The BringDown kind is worded around buckets in every string, so searching the text for the
	/// field name finds nothing.
	/// </summary>
	public string InfoBringDown =  "This is a Bucket Challenge.";
	public string InfoBringDownDetail = "Make all of the buckets fall off of the bottom to complete this level.";
	public string InfoBringDownBriefing = "Make all the buckets fall!";
	
	public string InfoMoveScore = "This is a Score Challenge.";
	/// <summary>
	/// {0} is a composite-format slot, so the score must be supplied at format time:
	/// string.Format(InfoMoveScoreDetail, 5000) gives "Reach a score of 5000 within the move limit
	/// to complete the level.". Formatting it with no argument makes string.Format throw
	/// FormatException.
	/// </summary>
	public string InfoMoveScoreDetail = "Reach a score of {0} within the move limit to complete the level.";
	/// <summary>
	/// Only the two score kinds have a {0} in their Briefing. Passing a score to the Sand,
	/// BringDown or Order briefing does no harm, because string.Format ignores arguments that no
	/// slot uses.
	/// </summary>
	public string InfoMoveScoreBriefing = "Reach a score of {0}!";
	
	/// <summary>
	/// InfoTimeScore repeats InfoMoveScore word for word. Because they are separate fields, a
	/// translation can still tell the two score modes apart.
	/// </summary>
	public string InfoTimeScore = "This is a Score Challenge.";
	/// <summary>
	/// A translation must keep exactly one {0} here and double any literal brace, as {{ or }}, or
	/// string.Format rejects the string.
	/// </summary>
	public string InfoTimeScoreDetail = "Reach a score of {0} within the time limit to complete this level.";
	public string InfoTimeScoreBriefing = "Reach a score of {0}!";
	
	public string InfoOrder = "This is an Order Challenge.";
	public string InfoOrdereDetail = "Collect the ordered items to complete this level.";
	public string InfoOrderBriefing = "Collect the order items!";
	
	public string DebriefingWin = "You did it! Well done!";
	public string DebriefingLose = "Too bad! You didn't reach the goal.";
	
    /// <summary>
    /// These are short button and label captions with no slot or token in them, so they display
    /// exactly as written.
    /// </summary>
    public string Level = "Level";
    public string Target = "Target";
    public string BeachShop = "Beach Shop";
    public string Mail = "Mail";
    public string SelectBoosters = "Select Boosters";
    public string Play = "Play";
    public string Next = "Next";
    public string Retry = "Retry";
    public string Continue = "Continue";
    public string Loading = "Loading";
    public string PLayOn = "Keep playing";
    public string EndGame = "End Game";
    public string GiveUp = "Give Up";
    public string OK = "OK";
    public string RewardButton = "Cool!";
    public string Accept = "Accept";
    public string Connect = "Connect";
    public string Download = "Download";

    public string AskFriends = "Ask Friends";
    public string LogOut = "Log Out";
    public string HowToPlay = "Play Like This";
    public string Hiscores = "High Scores";

    public string Score = "Score";
    public string Move = "Moves";
    public string TimeRemain = "Time";
    public string NoPossibleMove = "No More Combinations";
    public string UnlockNow = "Unlock Now!";
    public string First = "First";
    public string Me = "Me";

    // on mainmenu
    public string PlayWithFriends = "Play with your friends online!";

    /// <summary>
    /// Each notification Body field pairs with the Action field that shares its prefix. Every
    /// Action in this group, including this heart one, holds "Play".
    /// </summary>
    public string HeartLocalNotificationAlertBody = "You have full hearts again! Let's play!";
    public string HeartLocalNotificationAlertAction = "Play";

	/// <summary>
	/// The interval named by these eight pairs, from 24HR to 90Days, appears only in the field
	/// names. None of the strings states how long the player has been away.
	/// </summary>
	public string LocalNotification24HRBody = "Hey! You have full lives again! Squeeze some juice!";
	public string LocalNotification24HRAction = "Play";
	
	public string LocalNotification3DaysBody = "Stuck on a level? Ask your friends to send a heart!";
	public string LocalNotification3DaysAction = "Play";
	
	/// <summary>
	/// Game quantities such as +5 moves here and 4 cubes in the 14Days text are literal words, not
	/// slots. If a game rule changes, these strings have to be edited by hand.
	/// </summary>
	public string LocalNotification7DaysBody = "Tip: Buy +5 moves at the end of a level if you've almost completed it!";
	public string LocalNotification7DaysAction = "Play";
	
	public string LocalNotification14DaysBody = "Don't forget that you can combine 4 or more cubes to create a bomb.";
	public string LocalNotification14DaysAction = "Play";
	
	public string LocalNotification21DaysBody = "Be sure to update to the newest version for new levels and features every week!";
	public string LocalNotification21DaysAction = "Play";
	
	public string LocalNotification30DaysBody = "Fact No. 321: Juice Cubes get lonely if you don't help them make enough juice!";
	public string LocalNotification30DaysAction = "Play";
	
	public string LocalNotification60DaysBody = "Last chance to blend some juice! Go for it!";
	public string LocalNotification60DaysAction = "Play";
	
	public string LocalNotification90DaysBody = "Juice Cubes now has amazing new features! Update and play now!";
	public string LocalNotification90DaysAction = "Play";
	// Ingame
	public string Sand = "Sand"; 
	/// <summary>
	/// The options panel has three title fields that differ only by screen: OptionTitle,
	/// OptionTitleOnWelcomeScreen and OptionTitleOnMGS. The quit label is split the same way into
	/// OptionQuitOnLevelSelect and OptionQuitOnMGS.
	/// </summary>
	public string OptionTitle = "Options";
    public string OptionTitleOnWelcomeScreen = "Settings";
    public string OptionTitleOnMGS = "Pause";
    public string OptionMusic = "Music";
    public string OptionSound = "Sound Effects";
    public string OptionHowToPlay = "How To Play";
    public string OptionMore = "More Options";
    public string OptionQuitOnLevelSelect = "Leave Map";
    public string OptionQuitOnMGS = "Quit Level";

    public string OptionOn = "On";
    public string OptionOff = "Off";

    /// <summary>
    /// The fields in this group name the cause of a loss: quit, time, moves, bomb or no
    /// combinations. The group starting at FailSand instead names the unmet goal for each challenge
    /// kind.
    /// </summary>
    public string FailQuit = "You pressed Quit!";
    public string FailTime = "You ran out of time!";
    public string FailMove = "You ran out of moves!";
    public string FailBomb = "A bomb exploded!";
    public string FailShuffle = "No more combinations possible!";
    public string FailProgress = "Level Progress";
    public string YouFailed = "You Failed";

    public string FailSand = "You did not clear all the sand!";
    public string FailBringDown = "You did not make all the buckets fall!";
    public string FailMoveScore = "You did not hit the target score!";
    public string FailTimeScore = "You did not hit the target score in time!";
    public string FailOrder = "You did not complete the order!";

    /// <summary>
    /// The NoMoreTicket names hold heart wording, and so do AskTicket and SendTicket below, so a
    /// text search for "heart" lands on fields whose names say Ticket.
    /// </summary>
    public string NoMoreTicketTitle = "Get More Hearts!";
    public string NoMoreTicketBuy = "Buy a full refill now!";
    public string FullText = "FULL";
    public string NoMoreTicketWaitingTime = "Waiting Time";
    public string NoMoreTicketAskFriends = "Ask friends for more?";

    public string GetMoreGoldTitle = "Get Gold";
    public string GetMoreGoldCoins = "Gold Bars";
    /// <summary>
    /// Only {0} is replaced and the % stays literal text: string.Format(GetMoreGoldSave, 20) gives
    /// "GET 20% MORE".
    /// </summary>
    public string GetMoreGoldSave = "GET {0}% MORE";
    public string YourBalance = "Your Balance";

    /// <summary>
    /// The Passport names hold map wording. The friend count of 3 is written into the text rather
    /// than passed through a slot, as it also is in AskPassportDescOld.
    /// </summary>
    public string AskPassportTitle = "Explore Map";
    public string AskPassportDesc = "Ask 3 friends or search for map pieces to unlock the next island!";
    public string AskPassportAskBtn = "Ask Friends";

    public string ShopTitle = "Beach Shop";
    public string ShopLife = "Life Flurry";
    /// <summary>
    /// The heart limits 5 and 8 are literal. MoreHeartSlotsText repeats the 8, and
    /// ShopFreezeTimeDesc is identical to FreezeTimeText, so the shop text and the booster text
    /// stay consistent only if they are edited together.
    /// </summary>
    public string ShopLifeDesc = "Increases your maximum heart limit from 5 to 8!";
    public string ShopFreezeTime = "Freeze Time";
    public string ShopFreezeTimeDesc = "Freeze time while you think about your moves on all time limit stages. Once purchased it sticks with you forever!";
    
    public string ShopPaintOne = "Paint One Fruit";

    public string UnlockBoosterTitle = "Locked!";
    /// <summary>
    /// {0} sits after "Level", so passing 12 gives "Finish Level 12 To Unlock This Booster!".
    /// </summary>
    public string UnlockBoosterBody = "Finish Level {0} To Unlock This Booster!";

    public string OwnCharmMessage = "You own this charm.";


    public string MessagesTitle = "Messages";
    /// <summary>
    /// {0} is the message count. The text keeps "Message(s)" instead of switching between singular
    /// and plural, so 1 gives "You Got 1 Message(s).".
    /// </summary>
    public string MessagesDetail = "You Got {0} Message(s).";
    public string MessagesCheckAll = "Check All";
    /// <summary>
    /// These lines begin with a verb and have no subject in the string, so they read as the second
    /// half of a sentence whose start is not stored here. A translation has to work in that same
    /// position.
    /// </summary>
    public string AskMoreMove = "Asks For An Extra Move!";
    public string AskTicket = "Asks You To Send A Heart!";
    public string AskPassport = "Needs Help To Unlock The Next Island!";
    /// <summary>
    /// SendMoreMove and SendPassport each take one {0} value. In SendMoreMove the slot follows
    /// "Level", and in SendPassport it follows "Map For".
    /// </summary>
    public string SendMoreMove = "Sends Extra Move For Level {0}!";
    public string SendTicket = "Gave You A Heart!";
    public string SendPassport = "Gave You A Map For {0}!";

    public string AskTicketRequestTitle = "These friends can help you out!";
    public string AskPassportRequestTitle = "These friends can help you out!";
    public string SendTicketRequestTitle = "You are giving a heart to a friend!";
    public string SendPassportRequestTitle = "Map request!";
    public string InviteRequestTitle = "Play Juice Cubes with me!";

    /// <summary>
    /// The Chapter field suffixes run from 10001 to 10031 with no gaps across five groups spread
    /// through this class. The next chapter name keeps that run gapless by using 10032.
    /// </summary>
    public string Chapter10001 = "Octopus";
    public string Chapter10002 = "Pearl Pool";
    public string Chapter10003 = "Crustacean Cove";
    public string Chapter10004 = "Pirate Bay";
    public string Chapter10005 = "Blue Lagoon";
    public string Chapter10006 = "Titanic Tidal Pool";
    public string Chapter10007 = "Grotan Grove";
    public string Chapter10008 = "Driftwood Deluge";

    public string Languages = "Languages";

    //Stories (Community 15) Title
    public string TenMoreSecondTitle = "+10 SECONDS";
    /// <summary>
    /// Each booster has a Title field here and a Text field with the same stem in the next block,
    /// for example StartWithVHBoomTitle with StartWithVHBoomText. All eleven stems have both
    /// fields.
    /// </summary>
    public string StartWithVHBoomTitle = "START WITH DYNAMITE";
    public string FreezeTimeTitle = "Freeze Time";
    public string FiveMoreMoveTitle = "+5 MOVES";
    public string StartWithColorBoomTitle = "Multi-Fruit Bomb";
    public string ShuffleGameBoardTitle = "SHAKE";
    public string SwitchTwoFruitsTitle = "SWITCH TWO FRUITS";
    public string RemoveOneFruitTitle = "SLICE A FRUIT";
    public string FreezeSandCastleTitle = "FREEZE SAND CASTLE";
    public string DestroyCastleTitle = "OBSTACLE DESTROYER";
    public string MoreHeartSlotsTitle = "Life Flurry";

    /// <summary>
    /// The 10 seconds and 5 moves are written into the texts; no slot carries them.
    /// </summary>
    public string TenMoreSecondText = "Add 10 seconds.";
    public string StartWithVHBoomText = "Get more bang with your bucks and start the next game with two Dynamites!";
    public string FreezeTimeText = "Freeze time while you think about your moves on all time limit stages. Once purchased it sticks with you forever!";
    public string FiveMoreMoveText = "Make your life easier with 5 extra moves!";
    public string StartWithColorBoomText = "Finding things tricky? Add one Multi-Fruit bomb to the mix and blast your way to success!";
    public string ShuffleGameBoardText = "Got stuck? Shuffle the board!";
    public string SwitchTwoFruitsText = "Switch the current positions of 2 fruits.";
    public string RemoveOneFruitText = "Remove a single fruit of your choice by selecting it.";
    public string FreezeSandCastleText = "Deactivate all sandcastles to stop them in their tracks.";
    public string DestroyCastleText = "Destroy all of one type of obstacle on the board.";
    public string MoreHeartSlotsText = "Increase your heart total to 8!";

    /// <summary>
    /// The sentence stops at "the" with no trailing space. It reads correctly only when a separator
    /// and an item name are appended after it.
    /// </summary>
    public string CongratsBuyCharmText = "Congratulations! You now own the";

    //These are story stages rules definition (Community 15)
    public string Tutorial1_2 = "Let's play Juice Cubes! Connect 3 cubes!";
    public string Tutorial1_3 = "GOOD WORK! NOW TRY TO CONNECT 3 BANANAS!";
    public string Tutorial1_4 = "NICE! NOW FINISH THE LEVEL BY SLICING MORE FRUIT!";
    public string Tutorial2_1 = "LET'S MAKE DYNAMITE! COMBINE 4 FRUITS!";
    public string Tutorial2_3 = "Slice through the dynamite to detonate it!";
    public string Tutorial2_4 = "Earn at least one star to pass a level by slicing as many cubes as you can!";
    public string Tutorial2_5 = "DON'T RUN OUT OF MOVES!";
    public string Tutorial3_1 = "COMBINE TWO BOMBS FOR A GREATER EFFECT!";
    public string Tutorial3_2 = "TRY OTHER COMBINATIONS FOR DIFFERENT EFFECTS!";
    public string Tutorial6_1 = "CLEAR ALL THE SAND TILES!";
    public string Tutorial6_2 = "CUT THROUGH THE FRUITS TO REMOVE THE SAND BELOW THEM!";
    /// <summary>
    /// The 9 is literal text, not a slot, so this line states the tile count as a fixed number.
    /// </summary>
    public string Tutorial6_3 = "9 sand tiles left! Clear them all!";
    public string Tutorial11_3 = "Get the buckets to the bottom by slicing through the fruit cubes beneath them!";
    public string Tutorial20 = "Reach the target score before the timer runs out!";

    //Purchase (14)
    public string PurchaseCancelText = "Purchase Cancelled";
    /// <summary>
    /// PurchaseCancelText pairs with PurchaseCancelDetail, and NoConnectText pairs with
    /// NoConnectDetailText. In each pair the first field is the heading and the second the
    /// explanation.
    /// </summary>
    public string PurchaseCancelDetail = "No money was taken from your account.";
    public string NoConnectText = "Unable to Connect";
    public string NoConnectDetailText = "Please check your internet connection and try again.";


    //Pending Purchase (27)
    public string PendingPurchaseHeader = "Claim Purchase";
    public string PendingPurchaseBody = "You already purchased a product that was not yet claimed. It will be added to your account automatically.";

    //Review (28)
    public string ReviewPopupHeader = "Love Playing Juice Cubes?";
    public string ReviewPopupContent = "Please support us and write a 5 Star review!";
    public string ReviewPopupOkButton = "Review";
    public string ReviewPopupCancelButton = "Later";

    //Fan Page Like (29)
    public string FanpagePopupHeader = "Like playing Juice Cubes?";
    public string FanpagePopupContent = "Become a Juice Cubes fan and join the community. Click the Like button on our page to receive all the latest updates and news.";
    public string FanpagePopupOkButton = "Join";
    public string FanpagePopupCancelButton = "Later";

    //Coming Soon (33)
    public string ComingSoonTitle = "Coming Soon!";
    public string ComingSoonBody = "In the meantime, connect with us on Facebook and get all the latest news first!";
    public string FollowUsText = "FOLLOW US";

    //Fly to Island (34)
    public string FlyForthText = "Travel to the next adventure?";
    public string FlyBackText = "Revisit a past adventure?";


    //New Booster Title Popup (36)
    public string BoosterUnlockedTitle = "Booster Unlocked";
    /// <summary>
    /// These four TitleText fields give a second name for boosters that already have a Title field
    /// above. For example, ShuffleGameBoardTitle holds "SHAKE" while ShuffleGameBoardTitleText
    /// holds "Fruit Shuffler", so the suffix decides which word is shown.
    /// </summary>
    public string ShuffleGameBoardTitleText = "Fruit Shuffler";
    public string SwitchTwoFruitsTitleText = "Fruit Portal";
    public string RemoveOneFruitTitleText = "Fruit Slasher";
    public string DestroyCastleTitleText = "Obstacle Blaster";

    //How 2 Play (38) System Version 1.9
    public string How2PlayTitle = "How to Play";
    public string How2Play_Page1_Text1 = "Touch a fruit cube and connect them to other cubes of the same color.";
    public string How2Play_Page2_Text1 = "Draw a line through 4 fruit cubes of the same color to create special dynamite!";
    /// <summary>
    /// Pages 2 to 4 each split one sentence across Text2 to Text5, read in order: "End your line in
    /// a" + "Horizontal Move" + "To get the" + "Horizontal Dynamite". The pieces carry no slots, so
    /// a translation has to make sense in that same split and order.
    /// </summary>
    public string How2Play_Page2_Text2 = "End your line in a";
    public string How2Play_Page2_Text3 = "Horizontal Move";
    public string How2Play_Page2_Text4 = "To get the";
    public string How2Play_Page2_Text5 = "Horizontal Dynamite";
    /// <summary>
    /// Page3_Text1 and Page2_Text1 hold identical text but are separate fields, so each page can be
    /// translated on its own.
    /// </summary>
    public string How2Play_Page3_Text1 = "Draw a line through 4 fruit cubes of the same color to create special dynamite!";
    public string How2Play_Page3_Text2 = "End your line in a";
    public string How2Play_Page3_Text3 = "Vertical Move";
    public string How2Play_Page3_Text4 = "To get the";
    public string How2Play_Page3_Text5 = "Verticle Dynamite";
    public string How2Play_Page4_Text1 = "Draw a line through 4 fruit cubes of the same color to create a special bomb!";
    public string How2Play_Page4_Text2 = "End your line in a";
    public string How2Play_Page4_Text3 = "Diagonal move";
    public string How2Play_Page4_Text4 = "To get the";
    public string How2Play_Page4_Text5 = "3 x 3 bomb";
    /// <summary>
    /// Text1 ends at "the" and Text2 supplies the rest, the same split pattern as
    /// CongratsBuyCharmText.
    /// </summary>
    public string How2Play_Page5_Text1 = "Draw a line through 8 fruit cubes of the same color to create the";
    public string How2Play_Page5_Text2 = "Multi-Fruit bomb!!";
    public string How2Play_Page6_Text1 = "COMBINE EACH BOMB WITH OTHERS FOR";
    public string How2Play_Page6_Text2 = "EXTRA EXPLOSIONS!";

    //Story Text (39)
	// lv 1
	public string[] Story_TitleA = new string[]
	{
		"I need Juice Sunscreen!",
		"I need ruberries!",
		"We can't mix our own drinks!",
		"Make us orange grog!!!",
		"MAKE SHAMPOO FOR US! NOW!!!",
		"I'm going bananas!",
		"I need coconut fuel!",
		"I'm starving!!!",
		"Get BBQ sauce for the party!",
		"Make an invisibility potion for the witches!",
		"Find mushrooms for the fairies!",
		"Help our love grow!",
		"Dieters in dire need of grapefruit!",
		"Rustle up some snake food!",
		"Make dragon toothpaste!",
		"Water the Tree of Life!",
		"Cure the Colossus!",
		"Paint the temple!",
		"Bake a birthday cake!",
		
		"Jelly Jam",
		"Treasure Trove",
		"Naga Spa",
		"Golem Saga",
		"When life gives you lemons...",
		"Waling Time",
	};
	
	/// <summary>
	/// Story_TitleA and Story_TextA are parallel: index i in each gives one story's request title
	/// and request text. Story_TitleB and Story_TextB hold that same story's closing at the same
	/// index; index 0 is the sunscreen request here and the sun-cream thanks in Story_TextB. All
	/// four arrays hold 25 entries, 19 before the blank line and 6 after. An entry added, removed
	/// or moved in one array must be mirrored in all four, or the indices pair the wrong texts.
	/// </summary>
	public string[] Story_TextA = new string[]
	{
		"I'm sooo sunburnt!!! Please get some sunscreen for me or I'm going to turn into a puddle of pink octo-goo.",
		"Hellooo there! I'm a hermit crab with a memory like a sieve. I can't even remember my own name! Ha ha ha! Anyway, I'm looking for some ruby berries... or ruberries as they're known. At least I think I am...",
		"Hey there! We're having a house-warming party for our friend here. But we can't mix our own drinks. No thumbs, you see. Give us a hand, would you?",
		"AHOY THERE! WE BE SAILIN' AND FIGHTIN' ON THE SEVEN SEAS IN SEARCH OF LOST TREASURE! WE LOST IT,          IN FACT! I'M SURE WE BURIED IT ROUND HERE SOMEWHERE. OH, WE'LL HAVE NO FIGHT LEFT IN US WITHOUT THE MIGHTY GROG! HELP US REPLENISH OUR HAUL OF ORANGEY GOODNESS!",
		"Forgive me for all this twitching! It's my scalp... I can't stop itching. There is one thing I need from you... It's true, I need some new shampoo! PLEASE! RHYMING AND ITCHING AIN'T EASY!",
		"It's my darling daughter's birthday and a seahorse would be a perfect gift. Now, what I need is bait. As everyone knows, seahorses love the smell of bananas. Could you be a dear and get some for me?",
		"I'M OFF TO EXPLORE THE BEAUTIFUL UNDERWATER WORLD... AND FIND THAT WHITE WHALE!!! PROBLEM IS, I'M ALL OUT OF COCONUT FUEL! CAN YOU MAKE SOME FOR ME?",
		"Help! *gasp* ...HELP!!! I've been stranded at sea for months. I need food and I need it now. Is a Chocolate Banana Smoothie with whipped cream, caramel, syrup and sprinkles too much to ask for?",
		"We're hosting a dinner party and toasting some friends... on a spit. It's research for our new cookbook, 'How to Serve Your Fellow Man'. What we need is a little BBQ sauce! Yes, I think you meat our needs...",
		"Hello, my pretty! We're the Sisters Grimm. There's been an alarming outbreak of children recently. They've been pushing witches into ovens and dropping houses on us. Can you help us out with a nice invisibility potion?",
		"Twinkle, twinkle little shroom, how I wish I had the room. A fairy stew you have to try, But why are shrooms so hard to buy?",
		"I'm soooo saaad... My love is so close, yet soooo faaar. I need you to make a potion to help our love to grow.",
		"Hey, friend! We relished having friends for dinner. We'd pig out and wolf down our meals... But since we started this diet, we're only allowed to nibble. You ever hear of the grapefruit diet? Could you help us find some?",
		"I'm ssso sssorry, my petsss! I will feed you sssoon. Ssstranger, can you go find me sssome food for my sssnakes?",
		"Hello! I'm the temple dragon! Now, a dragon's only as good as its teeth. Well, I lost my dental plan when the chief was making corporate cutbacks. You couldn't make some toothpaste for me, could you?",
		"Hello, my forest friend! The Spirit of the Fair Forest desires Willow Water. It's for the Tree of Life, you see. Sounds important, right? Well, that's 'cause it is.",
		"I have a serious case of thorny nettles growing in my side. I need some weed killer to get rid of them. Can you make me some?",
		"I'm looking for a hero who's in need of a great quest! I'm offering safe passage through my land to the person who helps me paint my temple!",
		"I'm a busy mother, and with all that rushing round the place, I forgot little Ray's birthday cake. I'm in a real pinch here and I need to take care of the kids. Can you help a mom in need and bake us a fruit cake?",
		
		"Hellooo there, we are the official island swimming team. Our team colors are fading. Can you make us a strawberry dye?",
		"Hey, I've been looking for my treasure all day and I'm getting thirsty. Can you make me a lunch smoothie?",
		"We were reading our magazines and decided we want a spa treatment! They say it's great for your pores and we can gossip about designer fashion show reviews and fashion trends.",
		"Hey ZZzzzt... Can you please help me? I need Zzzzt.. Oil to fix myself. Before I can start I Zzzzt.",
		"We are the mermen of Atlantis! Welcome traveler, we are starting a lemonade stand to raise money to visit the mermaids. Will you help us?",
		"I havvve a t-t-terrible cold. C-c-c-can you p-p-p-please help me? I n-n-n-need Vitamin C.",
	};

	
	// lv 2
	public string[] Story_TitleB = new string[]
	{
		"Fun in the Sun!",
		"Berry Good!",
		"Social Mixer!",
		"Feeling Groggy!",
		"An Itch in Time!",
		"Seahorse Play!",
		"Whale of a Time!",
		"A Soothing Smoothie!",
		"Meat and Greet!",
		"Which Witch?!",
		"Fairy Enough!",
		"Barking Mad!",
		"Disillusioned Dieter!",
		"Sat-hiss-fied!",
		"Dragon's Dental Health!",
		"Watering Win!",
		"You Groomed the Giant!",
		"Pyramid Painter!",
		"Party Favorite!",
		
		"Dying for a challenge",
		"Diving delights",
		"Naga Vogue",
		"Oil addict",
		"Spawning success",
		"A school of thought",
	};
	
	/// <summary>
	/// Each entry closes the story at the same index in Story_TextA. The last six entries of each
	/// of the four arrays belong to the stories whose Story_TitleA titles repeat Chapter10020 to
	/// Chapter10025 word for word.
	/// </summary>
	public string[] Story_TextB = new string[]
	{
		"Thank you soooo much. This sweet soothing sun cream really does the trick. I guess I should let you go... I'm hungry, but eating you would be no way to show my gratitude. Toodle-ooo!",
		"Oh, thanks for the ruberries! Wait... Who are you? What's with these ruberries? ...Hello there Nice to meet you. I'm a hermit crab with a memory like a sieve. Why are you here?",
		"Yooooou are so aaaaaawesome! *hic* Sheriously... You're our besht friend. *hic* Next time, we'll throw a party for you... We promish... *hic*",
		"Come, me hearties! Our pirate bellies be full o' the power of orange grog. After we stop beatin' each other up, we'll be on our merry way. Arr! We will ne'er forget yer kindness!",
		"Write your wish there in the sand, and we shall do as you command. For you have been super sweet and now it's time for YOUR treat. BUT MAKE IT SNAPPY!!! I'VE GOT THINGS TO DO!!!",
		"What a darling you are! My daughter is going to be over the moon! From this day forward, you are always welcome in my kingdom. ",
		"FINALLY! THAT WHITE WHALE IS MINE!!! Oh, I mean, I can't wait to explore the beautiful ocean... Ah, who am I kidding? That whale is fishfood!",
		"Wow! You made me wait long enough! *sip* But it was worth it! THIS IS AMAZING!!! You have super smoothie skills... or maybe I'm just starving... In any case, I thank you, kind stranger.",
		"Heh heh. I hope you like the meal! I put a lot of heart into it!",
		"Thank you so much! No one ever helps witches, you know! Those children and adventurers won't know what's hit them! You're a real sweetie!",
		"Stepping in a fairy ring, all the fairies began to sing. Even given a ring of gold, those crazy fairies are mad for mold!",
		"I feel my branches growing fast! You are our savior! In 3 or 4 years, I will touch my darling's lovely leaves. I can't wait! Thank you sooo much!",
		"Gah, I was a fruitcake thinking I could do this. This diet is wearing me thin! Turns out, it wasn't easy as pie! Hmph. You'll get no brownie points from me. I'm thinking of nothing but a nice rump roast!",
		"My ssslippery palsss LOVE your sssnakey sssnacks! You are a sssuperssstar!",
		"Super! My teeth are saved! Wow, it's strawberry flavor! How did you know I liked strawberries? Come here and let me give you a big scaly hug!",
		"Life goes on! Without your help, we'd have all been doomed. It's a good thing you decided to help.",
		"Oh! Thank you so much for sorting out those thorns! I know it was tricky, but my skin is finally clear! What a relief!",
		"My hero! You've painted all my pyramids. Thus I grant you safe passage through my land, and, if you ever come back, I'll need some pyramid plumbing done...",
		"Oh my! The little ones had a wonderful time! Your fruit cake was a big hit! Thank you so much for helping a mother in need. You're such a dear!",
		
		"Drink up, guys! Let's get this team red again! Red for the win! Hooray!",
		"*Gulp* *Gulp* *Gulp* Aaaaaaah! Wow, that's delicious! Thank you. Now I can keep looking for my treasure.",
		"Lovely, face masks! Grab the magazines and some bubbles - let's gossip!",
		"Oh my gosh! Zzzt.. that feels so good. Now if I could just find someone to rebuild me. Thanks for your help!",
		"Oooooooh boy I'm so excited, what on earth am I gonna wear?",
		"Thanks for the medicine! I'm going to go back to bed and sleep. You are the best!",
	};

    public string RewardTitle = "Good Work!";
    /// <summary>
    /// [Level] is a bracket token, not a {0} slot, and string.Format leaves square brackets
    /// untouched. The level has to be put in by replacing the token text: Replace("[Level]", "7")
    /// gives "You passed level 7 and earned:".
    /// </summary>
    public string RewardDetail = "You passed level [Level] and earned:";

    public string FacebookConnecting = "Connecting to Facebook...";
    public string FacebookSuccess = "Successfully connected to Facebook! Let's play!";
    public string FacebookFail = "Can't connect to Facebook. Please try again later.";

    /// <summary>
    /// There are six TipTitle fields, the first with no numeral, and eight TipBody fields, so the
    /// number suffixes alone do not pair a title with a body.
    /// </summary>
    public string TipHeader = "TIP OF THE DAY";
    public string TipTitle = "WATCH YOUR DIRECTION!";
    public string TipTitle2 = "TRY TO MAKE COMBINATIONS!";
    public string TipTitle3 = "CONNECT FRUITS!";
    public string TipTitle4 = "CONNECT ALL YOU CAN!";
    public string TipTitle5 = "SAVE YOUR PROGRESS!";
    public string TipTitle6 = "PLAY WITH FRIENDS!";
    public string TipBody1 = "CUT 4 OR MORE FRUITS AND END YOUR MOVE UP OR DOWN";
    public string TipBody2 = "CUT 4 OR MORE FRUITS AND END YOUR MOVE LEFT OR RIGHT";
    public string TipBody3 = "CUT 4 OR MORE FRUITS AND END YOUR MOVE ANGLED";
    public string TipBody4 = "ANY TWO SPECIALS CAN BE COMBINED, REGARDLESS OF COLOR!";
    public string TipBody5 = "SELECT A FRUIT CUBE AND CONNECT IT TO THE OTHER CUBES OF THE SAME COLOR";
    public string TipBody6 = "CONNECT 8 FRUIT CUBES OF THE SAME COLOR TO CREATE THE MULTI-FRUIT BOMB!";
    public string TipBody7 = "CONNECT WITH FACEBOOK TO SAVE YOUR PROGRESS ON EVERY DEVICE";
    public string TipBody8 = "CONNECT WITH FACEBOOK TO FOLLOW THEIR PROGRESS AND GET FREE HEARTS FROM THEM";
	
	public string More = "MORE";
	
    public string ServerDownTitle = "OOPS!";
	public string ServerDownBody = "A NAUGHTY CUBE UNPLUGGED THE SERVER. WE'LL BE BACK SOON!";
    /// <summary>
    /// The ™ sign is not ASCII, so this source file has to be saved in an encoding that keeps it.
    /// The curly apostrophe in SummerProDesc has the same need.
    /// </summary>
    public string JuiceCubes = "Juice Cubes ™"; //45
    public string Version = "Version";
    public string LorriRix = "Northwind Studio Limited (NWS) © 2013 - 2014";
    public string GameDevelopByLorriRix = "GAME DEVELOPED BY NORTHWIND STUDIO";
    public string EndUserLicenseAgreement = "End User License Agreement";
    public string PrivacyPolicy = "Privacy Policy";
    /// <summary>
    /// From here the fields are role captions for the credits; each holds a job title only.
    /// </summary>
    public string ExecutiveProducer = "Executive Producer";
    public string Producer = "Producer";
    public string Analytic = "Analytic";
    public string GameDesign = "Game Design";
    public string CreativeDirection = "Creative Direction";
    public string Programming = "Programming";
    public string Artwork = "Artwork";
    public string AnimationText = "Animation";
    public string QualityAssurance = "Quality Assurance";
    public string SoundAndMusic = "Sound and Music";

    public string SpecialThanks = "Special Thanks!";
    public string AllOur = "All our";
    public string BelovedPlayers = "beloved players!";

    public string GamePublishedByCytavikStars = "Game Published by Contoso Games";
    public string CytavikStarsPublishing = "Contoso Games Publishing";
    public string QADirector = "QA Director";
    public string QATestLead = "QA Test Lead";
    public string Localisation = "Localization";
    public string LocalizationQALead = "Localization QA Coordinator";
    public string FunctionalAndLocalizationQA = "Functional and Localization QA";
    public string Sourcing = "Sourcing";
    public string MarketingSupport = "Marketing & Support";
    public string Submissions = "Submissions";
    public string EVPGames = "EVP Games";
    public string SVPProductPublishing = "SVP Product & Publishing";
    public string SVPGamesBusiness = "SVP Games Business";
    public string SVPGameDevelopment = "SVP Game Development";
    public string VPGameDevelopment = "VP Game Development";
    public string VPTechnology = "VP Technology";
    public string DirectorGamesPortfolioPlanning = "Director Games Portfolio Planning";
    public string DirectorUserAcquisitionEngagement = "Director User Acquisition & Engagement";
    public string DirectorBusinessDevelopment = "Director Business Development";
    public string ArtDirector = "Art Director";
    public string CreativeDirector = "Creative Director";
    public string TechnicalDirector = "Technical Director";
    public string ProductionDirector = "Production Director";
    public string ChiefExecutiveOfficer = "Chief Executive Officer";
    public string ChiefOperatingOfficer = "Chief Operating Officer";
    public string ChiefMarketingOfficer = "Chief Marketing Officer";
    public string ChiefFinancialOfficer = "Chief Financial Officer";
    public string ChiefLegalOfficer = "Chief Legal Officer";
    /// <summary>
    /// FunctionalityAndLocalisationQA and FunctionalAndLocalizationQA are separate fields with
    /// nearly the same caption. The field name spelling decides which one is read, not the text it
    /// holds.
    /// </summary>
    public string FunctionalityAndLocalisationQA = "Functionality and Localization QA";
    /// <summary>
    /// BestSeller holds the text "BEST VALUE!" and MostPopular holds "MOST POPULAR!", so the field
    /// name and the shown words differ for the first one.
    /// </summary>
    public string BestSeller = "BEST VALUE!";
    public string MostPopular = "MOST POPULAR!";

    public string News = "NEWS";

    // Purchase
    public string PurchaseFailText = "Transaction not Completed";

    /// <summary>
    /// PurchaseFailText pairs with this detail line, and PurchaseFailRestructedText pairs with
    /// PurchaseFailRestructedDetailText for the restricted-purchase case.
    /// </summary>
    public string PurchaseFailDetailText = "The money was not removed from your account. Please check your internet connection and try again.";

    public string PurchaseFailRestructedText = "Unable to Purchase";
    public string PurchaseFailRestructedDetailText = "In-app purchases are restricted on this device.";

    public string Back = "Back";

    // Chater Information (Community 17)
    public string Chapter10009 = "Hannibal Hovel";
    public string Chapter10010 = "Wormwood Woods";
    public string Chapter10011 = "Wee-folk Forest";
    public string Chapter10012 = "Gornfang Forest";
    public string Chapter10013 = "Jaggedtooth Junction";

    // PurchaseManager (Community 17)
    public string PurchaseWaitForServerText = "Processing...";
    public string PurchaseWaitForServerDetail = "Waiting for server...";

    public string PurchaseNoGoogleAccountText = "Google Account";
    public string PurchaseNoGoogleAccountDetail = "You haven't activated your purchase account yet. Please enable it in order to continue.";
    public string Activate = "Activate";
    public string Deactivate = "Deactivate";

    public string ExitWarningTitle = "Quit Game";
    public string ExitWarningBody = "Are you sure?";
    public string Cancel = "Cancel";

    public string FailBombDetail = "You let a Time Bomb explode!";

    public string Credits = "Credits";

    public string Congrats = "Congratulations!!";
    public string PassportSuccess = "You have found a map piece";
    public string PassportFail = "There was no map in this treasure chest...";
    public string Search = "Search";
	
    /// <summary>
    /// The Junk fields are numbered 1 to 6 with no gaps, each holding one short exclamation.
    /// </summary>
    public string Junk1 = "Rotten Apple!";
    public string Junk2 = "Stinky Fish!";
    public string Junk3 = "Rusty Can!";
    public string Junk4 = "Lost Anchor!";
    public string Junk5 = "Missing Shoe!";
    public string Junk6 = "Broken Sink!";

    public string SearchCompleteLocalNotificationAlertBody = "Your search is completed! Come back and see if you have found a map!";

    /// <summary>
    /// [n] is a bracket token like [Level] and appears in both the title and the body. Both strings
    /// need the same value put in, and string.Format does not touch the token.
    /// </summary>
    public string WebPurchaseTitle = "A Sack of [n] Gold Bars.";
    public string WebPurchaseBody = "Grab a sack of [n] gold bars and enjoy!";

    //Error
    public string ErrorWarningRetry = "Problem communicating with the server. Please retry.";
    public string ErrorWarningRefresh = "Technical problem. Please refresh your browser.";
    public string ErrorWarningClose = "Technical problem. Please try again.";
    public string Refresh = "Refresh";
    public string AskPassportDescOld = "Get 3 different friends to send you a map piece to unlock the next island!";
    public string ErrorWarningForceRetry = "Communication error. Please retry.";

    /// <summary>
    /// There are three title fields and four body fields here; FacebookPurchaseChargeBackReversal
    /// has no title field of its own.
    /// </summary>
    public string FacebookPurchaseSuccessTitle = "Gold Received!";
    public string FacebookPurchaseChargeBackTitle = "Invalid Purchase";
    public string FacebookPurchaseRefundTitle = "Purchase Refunded";

    public string FacebookPurchaseSuccess = "Facebook has confirmed your purchase. Have fun and enjoy your gold!";
    public string FacebookPurchaseRefund = "We have refunded your purchase. We hope you continue to enjoy Juice Cubes.";
    public string FacebookPurchaseChargeBack = "Facebook reports that your payment is incomplete. Please check Facebook Support for answers!";
    public string FacebookPurchaseChargeBackReversal = "Facebook has confirmed your purchase. Have fun and enjoy Juice cubes!";
    /// <summary>
    /// The caption ends with a colon, so the reference value has to be appended after it.
    /// </summary>
    public string ReferenceNumber = "Reference Number:";

    // Chater Information (Community 18)
    public string Chapter10014 = "Hungry Hair";
    public string Chapter10015 = "Dragon Tooth";
    public string Chapter10016 = "Spirit of the Forest";
    public string Chapter10017 = "Colossal Itch";
    public string Chapter10018 = "Chief Remodeling";
    public string Chapter10019 = "Mental Ray";

    //Gold Bar Sales (X'mas Promotion)
    public string WinterSales1 = "GET 20% MORE";
    public string WinterSales2 = "UNTIL DEC 31ST";

    //Help Stuck Friends
    public string HelpStruckTitle = "HELP STUCK FRIENDS!";
    /// <summary>
    /// {0} is a number of days: 4 gives "HAS BEEN STUCK FOR 4 DAYS! SEND HELP WITH EXTRA MOVES!".
    /// Like AskMoreMove, the text starts with a verb.
    /// </summary>
    public string HelpStruckTextMoves = "HAS BEEN STUCK FOR {0} DAYS! SEND HELP WITH EXTRA MOVES!";
    public string HelpStruckTextTime = "HAS BEEN STUCK FOR {0} DAYS! SEND HELP WITH EXTRA TIME!";

    //Support Friend Requests
    public string SupportFriendsTitle = "SUPPORT YOUR FRIENDS!";
    public string SupportFriendsText = "SEND HELP BY SENDING A HEART!";
    /// <summary>
    /// The 3 moves and 10 seconds are literal; only the level goes through {0}, so 15 gives "HAS
    /// SENT YOU 3 MOVES FOR LEVEL 15".
    /// </summary>
    public string SendMoves = "HAS SENT YOU 3 MOVES FOR LEVEL {0}";
    public string SendTime = "HAS SENT YOU 10 SECONDS FOR LEVEL {0}";

    //Facebook Gifts
    public string FacebookGiftTitle = "Gave a gift to your friends";
    public string FacebookGiftBody = "Hey, here is a helping hand to play Juice Cubes. Come on and join the fun now! And if you can help me out, that would be great too!";

    //(Off) Friends Post
    public string Invite = "INVITE";
    public string Friend = "FRIEND";
    public string AddFriends = "ADD FRIENDS";
    public string NoMessageAddFriends = "NO MESSAGES! HOW ABOUT ADDING SOME FRIENDS?";

    /// <summary>
    /// This title starts with a lowercase verb, so it reads as the end of a sentence whose subject
    /// is not stored in the string.
    /// </summary>
    public string FacebookInviteTitle = "sent you a Juice Cubes request";
    public string FacebookInviteBody = "Hey there! Come on, be my friend in Juice Cubes and help me solve challenging puzzles! Let's travel together to distant islands with pirates, mermaids, witches, and much more!";
    public string InGameInvite = "Invite your friend to play with a nice heart!";

    //Android-Only relabelling for rest of them
    public string Chapter10020 = "Jelly Jam";
    /// <summary>
    /// These six names are the same strings as the last six Story_TitleA entries. They are separate
    /// literals, so changing one leaves the other unchanged.
    /// </summary>
    public string Chapter10021 = "Treasure Trove";
    public string Chapter10022 = "Naga Spa";
    public string Chapter10023 = "Golem Saga";
    public string Chapter10024 = "When life gives you lemons...";
    public string Chapter10025 = "Waling Time";

    //Android
    public string GoogleAuthenticateFailedText = "Login Failed";
    public string GoogleAuthenticateFailedDetailText = "Google Play Services must be installed.";

    //Share New Chapter Event
    public string ShareEventPopupHeader = "AWESOME!";
    public string ShareEventPopupText1 = "You arrived at a new island, full of new levels!";
    public string ShareEventPopupText2 = "Tell your friends!";
    public string ShareEventPopupButton = "SHARE";
    /// <summary>
    /// [Name] and [Chapter] are bracket tokens like [Level] and are replaced as plain text;
    /// string.Format would leave them in place.
    /// </summary>
    public string ShareEventName = "[Name] discovered a new episode in Juice Cubes!";
    public string ShareEventCaption = "Can you also master the [Chapter] episode?";
    public string ShareEventDescription = "Connect fruit cubes, unlock exciting episodes and reach the top!";

    //Q1 New Chapters
    public string Chapter10026 = "Fruity Freeze";
    public string Chapter10027 = "Cream Dreams";
    public string Chapter10028 = "Fencing Fortitude";
    public string Chapter10029 = "Mammoth Problem";
    public string Chapter10030 = "The Cube Club";
    public string Chapter10031 = "Whale Tale";

    //Pro Offer Sale
    public string ContinuePlaying = "Continue Playing?";
    public string SummerProDesc = "IT’S THE GOOGLE PLAY SUMMER SALE! Hit the tracks this summer and burn even more rubber with an amazing 30% discount on all Gems! Fill up your tanks and start racing!";

    //WatchVideo
    public string WatchVideo = "Watch a Video";
    /// <summary>
    /// The text stops after "a free", so it needs an item word appended after it, the same pattern
    /// as CongratsBuyCharmText.
    /// </summary>
    public string GetFree = "Get a free";
    public string HeartSuccess = "You got a free heart";
    public string NotiSetting = "Notification";
}
