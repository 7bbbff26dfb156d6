// Skeleton: a generated placeholder with empty bodies, to be replaced by the real type at its own path.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Match3;
public enum StatID { Steps, Stars, OpenBox, MatchUnder, MatchFreeze, MatchSpecial, MatchBrick, MatchBox, MatchBag, LevelTime, DownElem }
