// Stand-in for the match-three kit's LevelDesign: one level as read from src/Resources/Levels/<number>.xml.
//
// Level file format (one <level> element per file; attributes in brackets are optional):
//   <level number="1" rule="HalloMatchThreeSwapRule" width="7" height="7" moves="20" colors="5"
//          star1="30" star2="60" star3="90" [movesMin="15" movesMax="25"] [iconSet="-1"]
//          [mapDialog="1"] [physic="StaticChipPhysics"] [bonus="EvolveChipBonus"] [refill="0"]
//          [boosters="coin"]>
//     [<field>           one row per line, top row first, width characters each:
//        ##.##           '#' a slot, '.' no slot (without <field> every cell is a slot)
//        #####
//      </field>]
//     <slot pos="(2, 0)">                            contents put into the slot at (x, y), y up
//       <content name="SimpleChipRed" [color="Red"]/> name: a prefab in Content; other attributes
//     </slot>                                        are read by the prefab's Deserialize
//     <goal type="ColorCollectionGoal" Red="10" Blue="8"/>    attributes read by the goal's Deserialize
//     <extension prefab="TutorialDialogue"> ... </extension>  an ILevelExtension prefab and its xml
//   </level>
// rule: the LevelRule prefab in Content; colors: the level uses the first N of Red, Green, Blue,
// Yellow, Purple, Orange; moves: the move limit; physic/bonus: IChipPhysic/CompleteBonus class
// names; refill="0": no new chips enter the field; boosters: the ItemIDs of the boosters the level
// offers, comma-separated. Empty chip slots get random chips.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>A level design. LevelAssistant reads the header of every file; Load() reads the rest once.</summary>
public class LevelDesign {
    public static LevelDesign selected;

    /// <summary>A program start (PlayerLoop.Reset): no design is selected.</summary>
    [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics() {
        selected = null;
    }

    public int number;
    public int iconSet = -1;
    public int width;
    public int height;
    public bool isMapDialog;
    public int movesCount;
    public int movesCountAtStart;
    public int movesCountMin = -1;
    public int movesCountMax = -1;
    public int firstStarScore;
    public int secondStarScore;
    public int thirdStarScore;
    public List<SlotSettings> slots = new List<SlotSettings>();
    public List<LevelGoalInfo> goals = new List<LevelGoalInfo>();
    public List<ILevelExtension.LevelExtensionInfo> extensions = new List<ILevelExtension.LevelExtensionInfo>();

    internal int colors;
    internal string ruleName;
    internal string physic;
    internal string bonus;
    internal bool refill = true;
    internal ItemID[] boosters;

    XElement xml;
    bool loaded;

    public int2 fieldSize {
        get { return new int2(width, height); }
    }

    /// <summary>The rule prefab (from Content) that plays this level.</summary>
    public LevelRule type {
        get { return Content.GetPrefab<LevelRule>(ruleName); }
    }

    /// <summary>Reads slots, goals and extensions (once; the prefabs they name must be in Content) and returns this design.</summary>
    public LevelDesign Load() {
        if (loaded) return this;
        string field = (string)xml.Element("field");
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                slots.Add(new SlotSettings(new int2(x, y)));
        if (field != null) {
            string[] rows = field.Split('\n').Select(r => r.Trim()).Where(r => r.Length > 0).ToArray();
            slots.RemoveAll(s => rows[height - 1 - s.position.y][s.position.x] != '#');
        }
        foreach (XElement xSlot in xml.Elements("slot")) {
            SlotSettings read = ReadSlot(xSlot, number);
            SlotSettings slot = slots.Find(s => s.position == read.position);
            if (slot == null) throw new System.InvalidOperationException("Level " + number + ": no slot at " + read.position);
            slot.content.AddRange(read.content);
        }
        foreach (XElement xGoal in xml.Elements("goal")) {
            LevelGoalInfo info = new LevelGoalInfo(xGoal.Attribute("type").Value);
            info.CreateGoal().Deserialize(xGoal, info);
            goals.Add(info);
        }
        foreach (XElement xExtension in xml.Elements("extension")) {
            ILevelExtension.LevelExtensionInfo info = new ILevelExtension.LevelExtensionInfo();
            info.prefab = Content.GetPrefab<ILevelExtension>(xExtension.Attribute("prefab").Value);
            if (!info.prefab) throw new System.InvalidOperationException("Level " + number + ": no extension prefab " + xExtension.Attribute("prefab").Value);
            info.xml = xExtension;
            extensions.Add(info);
        }
        loaded = true;
        return this;
    }

    /// <summary>A design with its header read from a level file.</summary>
    internal static LevelDesign ReadHeader(XElement xml) {
        LevelDesign d = new LevelDesign();
        d.xml = xml;
        d.number = (int)xml.Attribute("number");
        d.ruleName = (string)xml.Attribute("rule");
        d.width = (int)xml.Attribute("width");
        d.height = (int)xml.Attribute("height");
        d.movesCount = d.movesCountAtStart = (int)xml.Attribute("moves");
        d.movesCountMin = (int?)xml.Attribute("movesMin") ?? -1;
        d.movesCountMax = (int?)xml.Attribute("movesMax") ?? -1;
        d.colors = (int?)xml.Attribute("colors") ?? 5;
        d.firstStarScore = (int?)xml.Attribute("star1") ?? 0;
        d.secondStarScore = (int?)xml.Attribute("star2") ?? 0;
        d.thirdStarScore = (int?)xml.Attribute("star3") ?? 0;
        d.iconSet = (int?)xml.Attribute("iconSet") ?? -1;
        d.isMapDialog = (string)xml.Attribute("mapDialog") == "1";
        d.physic = (string)xml.Attribute("physic");
        d.bonus = (string)xml.Attribute("bonus");
        d.refill = (string)xml.Attribute("refill") != "0";
        d.boosters = ((string)xml.Attribute("boosters") ?? "").Split(',', System.StringSplitOptions.RemoveEmptyEntries)
            .Select(id => (ItemID)System.Enum.Parse(typeof(ItemID), id.Trim())).ToArray();
        return d;
    }

    /// <summary>A &lt;slot pos="(x, y)"&gt; element with its &lt;content&gt; children (level file or saved session).</summary>
    internal static SlotSettings ReadSlot(XElement xSlot, int level) {
        SlotSettings slot = new SlotSettings(int2.Parse(xSlot.Attribute("pos").Value));
        foreach (XElement xContent in xSlot.Elements("content")) {
            string name = xContent.Attribute("name").Value;
            ISlotContent prefab = Content.GetPrefab<ISlotContent>(name);
            if (!prefab) throw new System.InvalidOperationException("Level " + level + ": no content prefab " + name);
            SlotContent info = new SlotContent(name);
            prefab.Deserialize(xContent, info);
            slot.content.Add(info);
        }
        return slot;
    }
}
