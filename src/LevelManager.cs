/*
 * Holds every level definition in one flat list, loaded from one XML TextAsset per location and
 * saved back per location. The _locations boundaries split the list into locations; LoadFromCash
 * reads the assets' text, then Load deserializes each text into RootData and appends its levels in
 * location order while recording each file's version. Saving writes each location's slice of the
 * list to its own levels{n}.xml with the version increased by one, and reordering renumbers the
 * levels and saves all files. The nested serializable classes describe the XML form of a level.
 * The first instance to wake becomes the static inst.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour
{
	// Описание награды
	[System.Serializable]
	public class RewardItemData 
	{
		/// <summary>
		/// Defaults to "coins" when the attribute is absent.
		/// </summary>
		[XmlAttribute]
		public string type = "coins";
		[XmlAttribute]
		public int count;
	}

	// Список наград
	[System.Serializable]
	public class RewardDataList 
	{
		[XmlArray("rewards"), XmlArrayItem("r")]
		public List<RewardItemData> rewards = new List<RewardItemData>();		
	}

	// доп. награда если много поражений
	[System.Serializable]
	public class RewardExData 
	{
		/// <summary>
		/// GetFirstRewardCount multiplies the coins by (1 - coeff) once per failed try.
		/// </summary>
		[XmlAttribute]
		public float coeff = 0.25f; // множитель снижения алмазов при поражении уровня (множитель 1-25% = 75% 0.75 * 50 = 37 ... * 0.75 = 27 ...)
		[XmlAttribute]
		public int count = -1;           // количество попыток снижения (если = -1 результат бесконечность)
		[XmlAttribute]
		public int coins = 50;           // начальная награда
	}

	[System.Serializable]
	public class FieldData 
	{
		[XmlAttribute]
		public int rows = 9;
		[XmlAttribute]
		public int cols = 9;
		[XmlElement]
		public string types = string.Empty;
		[XmlElement]
		public string flags = string.Empty;
		[XmlElement]
		public string bonuses = string.Empty;
		[XmlElement]
		public string specials = string.Empty;
	}

	[System.Serializable]
	public class RequirementData 
	{
		[XmlAttribute]
		public string stat = string.Empty;
		[XmlAttribute]
		public int need;
	}

	[System.Serializable]
	public class GarbageElemData 
	{
		[XmlAttribute]
		public float chance = 0f;
		[XmlAttribute]
		public float randTwo = 0.5f;
		[XmlAttribute]
		public float min_ch = 0.01f;
		[XmlAttribute]
		public float max_per = 0.3f;
	}


	[System.Serializable]
	public class BeeData
	{
		[XmlAttribute]
		public int max;
		[XmlAttribute]
		public int min;

		public bool IsValid() { return max > 0; }
	}	

	[System.Serializable]
	public class BugData
	{
		[XmlAttribute]
		public int next = 0;
		[XmlAttribute]
		public int max = 1;
		[XmlAttribute]
		public string types = string.Empty;
		[XmlAttribute]
		public string indexes = string.Empty;

		/// <summary>
		/// A bug setup needs a positive max and a non-empty types string.
		/// </summary>
		public bool IsValid() { return max > 0 && types != string.Empty; }
	}

	[System.Serializable]
	public class BattleData
	{
		[XmlAttribute]
		public int complexity = 0;
		/// <summary>
		/// Defaults to four entries of 100.
		/// </summary>
		[XmlAttribute]
		public int[] chance = new int[4] {100, 100, 100, 100};

		public bool IsValid() { return complexity > 0; }
	}
	
	[System.Serializable]
	public class SpecialData
	{
		[XmlAttribute]
		public int chance = 0;

		public bool IsValid() { return chance > 0; }
	}

	[System.Serializable]
	public class ComplexityData 
	{
		[XmlAttribute]
		public float value = 0f;
		[XmlAttribute]
		public float min = 0f;
		[XmlAttribute]
		public int tryCount = 1;
	}

	[System.Serializable]
	public class LevelData 
	{
		[XmlAttribute]
		public int index = 0;
		[XmlElement]
		public FieldData field = new FieldData();
		[XmlArray("requirements"), XmlArrayItem("requirement")]
		public List<RequirementData> requirements = new List<RequirementData>();
		[XmlAttribute]
		public int award = 0;
		[XmlArray("reward"), XmlArrayItem("try")]
		public List<RewardDataList> reward = new List<RewardDataList>();
		[XmlElement]
		public RewardExData rewardEx = new RewardExData();    
		[XmlAttribute]
		public int mode = 0;
		[XmlAttribute]
		public int JDNumD = 0;
		[XmlAttribute]
		public int JDMax = 1;
		[XmlAttribute]
		public string typesChance = "1:100;2:100;3:100;4:100;5:100";
		[XmlElement]
		public BeeData bee = new BeeData();
		[XmlElement]
		public SpecialData special = new SpecialData();
		[XmlElement]
		public BattleData battle = new BattleData();
		[XmlElement]
		public BugData bugs = new BugData();
		[XmlElement]
		public ComplexityData complexity = new ComplexityData();
		[XmlElement]
		public GarbageElemData garbage = new GarbageElemData();
		/// <summary>
		/// Expected in ascending order; Level.CreateStarsReqs, GetStarsByScore and GetScoreByStars
		/// all split it on ';'.
		/// </summary>
		[XmlAttribute]
		public string starsScore = "2000;3000;4000"; // звезды (баллы) по количеству очков!
		[XmlElement]
		public string comment = string.Empty;
				

		/// <summary>
		/// Returns the 1-based position of the highest threshold not above score; with
		/// "2000;3000;4000", 3500 gives 2, 5000 gives 3 and 1999 gives 0.
		/// </summary>
		public int GetStarsByScore(int score)
		{
			var scores = starsScore.Split(';');
			// проверяем с конца в начало т.к. могут быть ошибки
			for (int i = scores.Length - 1; i >= 0; i--)
			{
				if (int.Parse(scores[i]) <= score)
					return i + 1;
			}
			
			return 0;
		}

		/// <summary>
		/// With the default thresholds, 2 gives 3000, and 0 or 4 gives 0.
		/// </summary>
		public int GetScoreByStars(int stars)
		{
			var scores = starsScore.Split(';');
			if (stars <= 0 || stars > scores.Length)
				return 0;
			
			return int.Parse(scores[stars - 1]);
		}

		// получаем константу потребления
		public int GetRequirementNeed(string statName)
		{
			// The first entry with a matching stat wins; a missing stat gives 0.
			foreach (var req in requirements)
			{
				if (req.stat == statName)
					return req.need;
			}
			return 0;
		}

		// получаем вознаграждения по количеству поражений
		public RewardDataList GetRewardsByTryCount(int tryCount)
		{
			// tryCount indexes the per-try reward lists directly; any index outside the list gives
			// null.
			if (tryCount >= 0 && tryCount < reward.Count)
				return reward[tryCount];
				
			return null;
		}
		
		public int GetFirstRewardCount(int tryCount)
		{
			// Returns -1 once the tries are used up (unless count is -1) or when coins is not
			// positive.
			if (rewardEx.count == -1 || tryCount < rewardEx.count) 
			{
				if (rewardEx.coins > 0) 
				{
					float koef = 1f - rewardEx.coeff;
					// For example, 50 coins, coeff 0.25 and tryCount 2 give 50 * 0.75^2 = 28.125,
					// which rounds up to 29; any result of 0.5 or less becomes 0.
					float outf = rewardEx.coins * Mathf.Pow(koef, tryCount);
					
					return Mathf.CeilToInt((outf > 0.5f)? outf : 0);
				}
			}
			return -1;
		}
	}

	/// <summary>
	/// Root of each location file, in an element named "xml".
	/// </summary>
	[System.Serializable]
	[XmlRoot("xml")]
	public class RootData 
	{
		[XmlElement]
		public int version = 0;
		[XmlArray("level_data"), XmlArrayItem("level")]
		public List<LevelData> levels = new List<LevelData>();
	}	

	/// <summary>
	/// {0} is replaced with the location index when saving.
	/// </summary>
	private string _filePath = "Assets/Resources/levels{0}.xml";
	private List<LevelData> _levelsData = new List<LevelData>();
	/// <summary>
	/// One version per location, in file order; Load stores 0 for a file it could not read.
	/// </summary>
	private List<int> _fileVersion = new List<int>();

   	private List<string> _locationFiles = new List<string>();
    [SerializeField] 
    private TextAsset[] _levelFiles;

    /// <summary>
    /// Exclusive end indexes per location: levels 0-14 are location 0, 15-34 location 1, 35-54
    /// location 2 and 55-79 location 3, while 80 and up map to 4.
    /// </summary>
    private List<int> _locations = new List<int>{15, 35, 55, 80};

    

	public static LevelManager inst { get; private set; }

	[SerializeField]
	private int _selectLevel = 0;
	public int selectLevel 
	{ 
		get { return _selectLevel; } 
		set 
		{ 
			// Values outside the loaded levels are ignored, and the previous selection is kept.
			if (value >= 0 && value < _levelsData.Count)
				_selectLevel = value;
		}
	}

	public LevelData selectLevelData
	{
		get
		{
			// When selectLevel is exactly one past the last level, a new default level is appended
			// and returned.
			var data = GetLevelData(selectLevel);
			
			if (data != null)
				return data;
			else if (selectLevel == _levelsData.Count)
				return AddLevel();
			else return null;
		}
	}

	public int locationBySelectLevel
	{
		get
		{
			return GetLocationByLevel(selectLevel);
		}
	}

	public int countLevels { get { return _levelsData.Count; } }
	public int countLocations { get { return _locations.Count; } }

	private void Awake ()
	{
		// A later instance leaves inst as it is and loads nothing.
		if (inst != null)
			return;
		inst = this;
        
		LoadFromCash();

		// Ensures at least one level exists even when every file was empty.
		if (countLevels == 0)
			AddLevel();
	}
    
	public LevelData GetLevelData(int level) { 
		if (level >= 0 && level < _levelsData.Count)
			return _levelsData[level];
		return null;
	}

	// узнаем локацию по уровню
	public int GetLocationByLevel(int level)
	{
		// Returns the first location whose end index is above level, so 14 gives 0, 15 gives 1 and
		// 80 gives countLocations.
		for (int i = 0; i < _locations.Count; i++)
		{
			if (level < _locations[i])
				return i;
		}
		return countLocations;
	}

	// конец локации по номеру
	public int GetEndIndexByLocation(int loc)
	{
		// Any location outside the list gives 0, which SaveLevelsToFileByLocation relies on to
		// make location 0 start at level 0.
		if (loc >= 0 && loc < _locations.Count)
			return _locations[loc];
		return 0;
	}

	public LevelData AddLevel()
	{
		// создаем уровень
		LevelData data = new LevelData();
		data.index 	   = _levelsData.Count;
		// A new level gets the next index and one default requirement of 10 steps.
		data.requirements.Add(new RequirementData(){ stat = "t_steps", need = 10});
		// сохраняем
		_levelsData.Add(data);
		
		return data;
	}

	public void MoveToSelectLevel(int newIndex)
	{
		// newIndex arrives 1-based, so 3 moves the selected level to list index 2.
		newIndex--;
		
		if (newIndex < 0 || newIndex >= _levelsData.Count) 
			return;
			
		LevelData data = selectLevelData;
		// The level is removed before the insert, so the target index refers to the list without
		// it.
		_levelsData.RemoveAt(selectLevel);
		_levelsData.Insert(newIndex, data);

		// Indexes are rebuilt before saving so every file holds consecutive index values.
		RefreshIndexLevels();
		SaveAll();
		
		selectLevel = newIndex;
	}

	private void RefreshIndexLevels()
	{
		for (int i = 0; i < _levelsData.Count; i++) 
		{
			_levelsData[i].index = i;
		}
	}

    //грузим все файлы в кеш
    public void LoadFromCash()
    {
        Debug.Log("LevelManager.LoadFromCash() - start");

        _locationFiles.Clear();
 
        // Needs at least countLocations entries in _levelFiles, and a null asset is stored as
        // empty text.
        for (int i = 0; i < countLocations; i++)
        {
            TextAsset asset = _levelFiles[i];
            _locationFiles.Add(asset?asset.text : string.Empty );
        }
        
        Debug.Log("LevelManager.LoadFromCash() - end");
        Load();  
    }	
	
	// загружаем файлы в список
	public void Load()
	{
		Debug.Log("LevelManager.Load() - start");
        // Both lists are cleared, so each call rebuilds the level list from the cached texts
        // alone.
        _fileVersion.Clear();
        _levelsData.Clear();

        for (int i = 0; i < countLocations; i++) 
        {   
            // A missing file (empty text from LoadFromCash) has nothing to read.
            var rootData = string.IsNullOrEmpty(_locationFiles[i]) ? null : XmlUtils.DeserializeObject<RootData>(_locationFiles[i]);
            if (rootData != null) 
            {
                _fileVersion.Add(rootData.version);
                _levelsData.AddRange(rootData.levels);
            }
			else
			{
				// A version in its place keeps the next files' versions with their own locations.
				_fileVersion.Add(0);
				Debug.LogError("LevelManager.Load() - XmlUtils.DeserializeObject<RootData>(_locationFiles["+i+"])"); 
			}
                
        }
		Debug.Log("LevelManager.Load() - end");
	}

	public void SaveAll()										
	{
		// Writes all four location files, each with its loaded version plus one.
		for (int i = 0; i < _locations.Count; i++) 
			SaveLevelsToFileByLocation(i, _filePath, 1);
		Debug.Log("LevelManager.SaveAll");
	}

	/// <summary>
	/// Writes only the file of the level's location, for example level 40 goes to location 2 and
	/// level 90 to location 3.
	/// </summary>
	public void SaveLevel(int level)									
	{
		// Levels past the last location's end are kept in the last file.
		SaveLevelsToFileByLocation(Mathf.Min(GetLocationByLevel(level), countLocations - 1), _filePath, 1);
	}

	private void SaveLevelsToFileByLocation(int loc, string filePath, int version = 0)
	{
		// A location with no recorded version is saved with version 1.
		if (loc < _fileVersion.Count)
			version += _fileVersion[loc];
		
		// The last location runs to countLevels, so location 3 writes levels 55 onward to
		// levels3.xml, including those at 80 and above.
		int start = GetEndIndexByLocation(loc-1);
		int end   = loc < countLocations - 1 ? GetEndIndexByLocation(loc) : countLevels;
		SaveLevelsToFile(start, end, string.Format(filePath, loc), version);
		Debug.Log("LevelManager.SaveLevelsToFileByLocation - "+ loc);
	}

	private void SaveLevelsToFile(int start, int end, string filePath, int ver)
	{
		RootData rd = new RootData();
		for (int i = start; i < countLevels && i < end; i++) 
		{
            rd.levels.Add(_levelsData[i]);
            // The version is set inside the loop, so a range with no levels is written with
            // version 0.
            rd.version = ver;
		}

		XmlUtils.SaveFile(filePath, rd);
	}
	
	/// <summary>
	/// Sets each level's rewardEx.coins to the count of the first reward for the first try, or 0
	/// when there is none, then saves every file.
	/// </summary>
	private void ReWriteReward()
	{
		foreach (var ld in _levelsData) 
		{
			if (ld.reward.Count == 0 || ld.reward[0].rewards.Count == 0) 
			{
				ld.rewardEx.coins = 0;
				continue;
			}

			ld.rewardEx.coins = ld.reward[0].rewards[0].count;
		}
		
		SaveAll();
	}

	/// <summary>
	/// Turns 8x8 fields into 9x9 ones: cell indexes row * 8 + col become row * 9 + col, so 17 (row
	/// 2, column 1) becomes 19.
	/// </summary>
	private void ReWrite()
	{
		int cols = 8;

		foreach (var ld in _levelsData) 
		{
			if (ld.field.rows != 8)
				continue;

			// Rows and columns become 9 before the 64-cell check below, so a field that fails it
			// keeps its old cell strings.
			ld.field.cols = 
			ld.field.rows = 9;

			if (!string.IsNullOrEmpty(ld.bugs.indexes)) 
			{
				var inds = new List<string>(ld.bugs.indexes.Split(' '));
				for (int i = 0; i < inds.Count; i++) 
				{
					int ind = int.Parse(inds[i]);
					int x 	= ind / cols;
					int y	= ind % cols;

					ind 	= x * 9 + y;
					inds[i] = ind.ToString();
				}
				ld.bugs.indexes = string.Join(" ", inds.ToArray());
			}

			if (!string.IsNullOrEmpty(ld.field.specials)) 
			{
				var inds = new List<string>(ld.field.specials.Split(' '));
				for (int i = 0; i < inds.Count; i++) 
				{
					int ind = int.Parse(inds[i]);
					int x 	= ind / cols;
					int y	= ind % cols;

					ind 	= x * 9 + y;
					inds[i] = ind.ToString();
				}
				ld.field.specials = string.Join(" ", inds.ToArray());
			}

			var types = new List<string>(ld.field.types.Split(' '));
			var flags = new List<string>(ld.field.flags.Split(' '));
			if (types.Count != 64 || flags.Count != 64)
				continue;

			// First appends a ninth row of nine cells, with type "0" and flag "1".
			types.AddRange(new string[] { "0", "0", "0", "0", "0", "0", "0", "0", "0" });
			flags.AddRange(new string[] { "1", "1", "1", "1", "1", "1", "1", "1", "1" });

			// Walks down from 64 so each insert leaves the earlier positions unchanged, adding one
			// cell after each 8-cell row for a total of 64 + 9 + 8 = 81.
			for (int i = 64; i > 0; i--) 
			{
				if ((i % 8) == 0) 
				{
					types.Insert(i, "0");
					flags.Insert(i, "1");
				}
			}

			ld.field.types = string.Join(" ", types.ToArray());
			ld.field.flags = string.Join(" ", flags.ToArray());
		}
	}
}
