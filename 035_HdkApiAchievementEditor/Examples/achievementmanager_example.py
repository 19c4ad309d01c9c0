# Loads an achievement pack and prints its description. The pack is the file that the console's
# --pack option names, else achievementpack_example.json beside the console.
import clr
clr.AddReference("HdkApiAchievementEditor")
from System import AppDomain, Environment
from System.IO import Path
from HdkApi.AchievementEditor import AchievementManager

path = Environment.GetEnvironmentVariable("pack") or Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "achievementpack_example.json")
manager = AchievementManager()
pack = manager.LoadFile(path)
print(manager.Describe(pack))
