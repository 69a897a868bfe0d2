using CoverShooter;
using System.Collections.Generic;
using UnityEngine;

public class SpawnEnemies : MonoBehaviour
{
    public List<CharacterMotor> enemiesCM = new List<CharacterMotor>();
}
