/*
 * Three string lists of perks, blessings and runes; a new set already holds the
 * rune_radegast_hospitality rune.
 */
using System;
using System.Collections.Generic;

namespace dorvino.code.game.user_data.data
{
  [Serializable]
  public class CharmsData
  {
    public List<string> Perks;
    public List<string> Blessings;
    public List<string> Runes;

    public CharmsData()
    {
      Perks = new List<string>();
      Blessings = new List<string>();
      Runes = new List<string>();
      Runes.Add("rune_radegast_hospitality");
    }
  }
}
