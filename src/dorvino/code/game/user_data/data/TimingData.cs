/*
 * Total play time and last play date are mirrored into a tick count and a string, because Unity's
 * serializer does not store TimeSpan or DateTime.
 */
using System;
using UnityEngine;

namespace dorvino.code.game.user_data.data
{
    [Serializable]
    public class TimingData : ISerializationCallbackReceiver
    {
        public TimeSpan TotalGameTime;
        public DateTime LastPlayedDate;

        public long SerializableGameTime;
        public string SerializableLastPlayedDate;


        public void OnAfterDeserialize()
        {
            TotalGameTime = new TimeSpan(SerializableGameTime);
            // A date string that fails to parse leaves LastPlayedDate as it was.
            if (DateTime.TryParse(SerializableLastPlayedDate, out var parsedDateTime))
            {
                LastPlayedDate = parsedDateTime;
            }
        }

        public void OnBeforeSerialize()
        {
            SerializableGameTime = TotalGameTime.Ticks;
            SerializableLastPlayedDate = LastPlayedDate.ToString();
        }
    }
}
