/*
 * Converts the network data types of GamePlayer, IngameChat, LobbyPlayer and SimpleChatRoom to and
 * from UNET's NetworkWriter and NetworkReader. Each type has a _Write method that emits its fields
 * in a fixed order and a _Read method that consumes them in that same order, so the two sides must
 * always change together. Arrays and the sync list are sent as a 16-bit count followed by each
 * element, and the array methods reuse the single-element methods. Composite types such as
 * NetGameEvent call the string and effect array helpers partway through their own field sequence.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Unity
{
    // GENERATED

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class GeneratedNetworkCode
    {

        /// <summary>
        /// Rebuilds a SyncListTargetState from a 16-bit item count followed by that many items,
        /// each decoded by the list's own DeserializeItem; the layout must match
        /// _WriteStructSyncListTargetState_GamePlayer.
        /// </summary>
        public static GamePlayer.SyncListTargetState _ReadStructSyncListTargetState_GamePlayer(NetworkReader reader)
        {
            ushort num = reader.ReadUInt16();
            GamePlayer.SyncListTargetState list = new GamePlayer.SyncListTargetState();
            for (ushort i = 0; i < num; i++)
            {
                // Items are appended in wire order, so index i on the reading side holds the item
                // written at index i.
                list.AddInternal(list.DeserializeItem(reader));
            }
            return list;
        }// end:func

        public static void _WriteStructSyncListTargetState_GamePlayer(NetworkWriter writer, GamePlayer.SyncListTargetState value)
        {
            // The count is cast to ushort to fit the 16-bit prefix the reader expects, and the
            // loop runs to that same value so the number of items written agrees with the prefix.
            ushort num = (ushort)value.Count;
            writer.Write(num);
            for (ushort i = 0; i < num; i++)
            {
                value.SerializeItem(writer, value.GetItem(i));
            }
        }// end:func

        /// <summary>
        /// Reads the seven NetLogo fields in the order _WriteNetLogo_GamePlayer writes them: three
        /// text parts, each followed by its colour, then the background colour.
        /// </summary>
        public static GamePlayer.NetLogo _ReadNetLogo_GamePlayer(NetworkReader reader)
        {
            GamePlayer.NetLogo value = new GamePlayer.NetLogo();

            value.part1 = reader.ReadString();
            // Colours travel as packed unsigned integers and are cast back to int; in an unchecked
            // context a negative value round-trips, e.g. -1 is written as 4294967295 and read back
            // as -1.
            value.part1col = (int)reader.ReadPackedUInt32();
            value.part2 = reader.ReadString();
            value.part2col = (int)reader.ReadPackedUInt32();
            value.part3 = reader.ReadString();
            value.part3col = (int)reader.ReadPackedUInt32();
            value.bgcol = (int)reader.ReadPackedUInt32();
            return value;
        }// end:func

        public static void _WriteNetLogo_GamePlayer(NetworkWriter writer, GamePlayer.NetLogo value)
        {
            writer.Write(value.part1);
            // Packed encoding stores small non-negative values in fewer bytes; a negative colour
            // becomes a large unsigned value and takes the longest form.
            writer.WritePackedUInt32((uint)value.part1col);
            writer.Write(value.part2);
            writer.WritePackedUInt32((uint)value.part2col);
            writer.Write(value.part3);
            writer.WritePackedUInt32((uint)value.part3col);
            writer.WritePackedUInt32((uint)value.bgcol);
        }// end:func

        /// <summary>
        /// Reads a NetTargetState as a boolean followed by a single-precision float, mirroring
        /// _WriteNetTargetState_GamePlayer.
        /// </summary>
        public static GamePlayer.NetTargetState _ReadNetTargetState_GamePlayer(NetworkReader reader)
        {
            GamePlayer.NetTargetState value = new GamePlayer.NetTargetState();

            value.done = reader.ReadBoolean();
            value.state = reader.ReadSingle();
            return value;
        }// end:func

        /// <summary>
        /// Reads a 16-bit length, then that many NetTargetState elements; a zero length yields an
        /// empty array rather than null, so a null array sent by _WriteArrayNetTargetState_None
        /// arrives as an empty one.
        /// </summary>
        public static GamePlayer.NetTargetState[] _ReadArrayNetTargetState_None(NetworkReader reader)
        {
            int len = reader.ReadUInt16();
            if (len == 0)
                return new GamePlayer.NetTargetState[0];
            GamePlayer.NetTargetState[] value = new GamePlayer.NetTargetState[len];
            for (int i = 0; i < len; i++)
            {
                value[i] = _ReadNetTargetState_GamePlayer(reader);
            }
            return value;
        }// end:func

        public static void _WriteNetTargetState_GamePlayer(NetworkWriter writer, GamePlayer.NetTargetState value)
        {
            writer.Write(value.done);
            writer.Write(value.state);
        }// end:func

        /// <summary>
        /// Writes a 16-bit length prefix and then each element; null is encoded as length zero,
        /// which the reader cannot tell apart from an empty array.
        /// </summary>
        public static void _WriteArrayNetTargetState_None(NetworkWriter writer, GamePlayer.NetTargetState[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            // The length is cast to ushort because the prefix is 16 bits, so the reader can accept
            // at most 65535 elements.
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (ushort i = 0; i < value.Length; i++)
            {
                _WriteNetTargetState_GamePlayer(writer, value[(int)i]);
            }
        }// end:func

        /// <summary>
        /// Uses the same prefix-and-elements layout as the other array readers, reading each
        /// element as a string.
        /// </summary>
        public static string[] _ReadArrayString_None(NetworkReader reader)
        {
            int len = (int)reader.ReadUInt16();
            if (len == 0)
                return new string[0];
            string[] value = new string[len];
            for (int i = 0; i < len; i++)
            {
                value[i] = reader.ReadString();
            }
            return value;
        }

        /// <summary>
        /// A NetEffect is a float followed by a packed 64-bit integer; ival is cast through ulong,
        /// as the other signed longs in this class are.
        /// </summary>
        public static GamePlayer.NetGameEvent.NetEffect _ReadNetEffect_NetGameEvent(NetworkReader reader)
        {
            GamePlayer.NetGameEvent.NetEffect value = new GamePlayer.NetGameEvent.NetEffect();

            value.value = reader.ReadSingle();
            value.ival = (long)reader.ReadPackedUInt64();
            return value;
        }// end:func

        public static GamePlayer.NetGameEvent.NetEffect[] _ReadArrayNetEffect_None(NetworkReader reader)
        {
            int len = reader.ReadUInt16();
            if (len == 0)
                return new GamePlayer.NetGameEvent.NetEffect[0];
            GamePlayer.NetGameEvent.NetEffect[] value = new GamePlayer.NetGameEvent.NetEffect[len];
            for (int i = 0; i < len; i++)
            {
                value[i] = _ReadNetEffect_NetGameEvent(reader);
            }
            return value;
        }// end:func

        /// <summary>
        /// Reads the four NetGameEvent fields in writer order; the two nested arrays carry their
        /// own length prefixes, which lets the reader step past variable-length content before
        /// reaching enddate and effectData.
        /// </summary>
        public static GamePlayer.NetGameEvent _ReadNetGameEvent_GamePlayer(NetworkReader reader)
        {
            GamePlayer.NetGameEvent value = new GamePlayer.NetGameEvent();

            value.bid = reader.ReadString();
            value.actualArea = _ReadArrayString_None(reader);
            value.enddate = (long)reader.ReadPackedUInt64();
            value.effectData = _ReadArrayNetEffect_None(reader);
            return value;
        }// end:func

        /// <summary>
        /// Counterpart of _ReadArrayString_None: null becomes a zero count; otherwise the count is
        /// followed by each string.
        /// </summary>
        public static void _WriteArrayString_None(NetworkWriter writer, string[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (ushort i = 0; i < value.Length; i++)
            {
                writer.Write(value[(int)i]);
            }
        }

        public static void _WriteNetEffect_NetGameEvent(NetworkWriter writer, GamePlayer.NetGameEvent.NetEffect value)
        {
            writer.Write(value.value);
            writer.WritePackedUInt64((ulong)value.ival);
        }// end:func

        /// <summary>
        /// Writes the effect count, then each effect via _WriteNetEffect_NetGameEvent; null is sent
        /// as a zero count.
        /// </summary>
        public static void _WriteArrayNetEffect_None(NetworkWriter writer, GamePlayer.NetGameEvent.NetEffect[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (ushort i = 0; i < value.Length; i++)
            {
                _WriteNetEffect_NetGameEvent(writer, value[(int)i]);
            }
        }// end:func

        /// <summary>
        /// The field order here (bid, area array, enddate, effect array) is the order
        /// _ReadNetGameEvent_GamePlayer consumes; reordering either side shifts every field that
        /// follows.
        /// </summary>
        public static void _WriteNetGameEvent_GamePlayer(NetworkWriter writer, GamePlayer.NetGameEvent value)
        {
            writer.Write(value.bid);
            _WriteArrayString_None(writer, value.actualArea);
            writer.WritePackedUInt64((ulong)value.enddate);
            _WriteArrayNetEffect_None(writer, value.effectData);
        }// end:func

        /// <summary>
        /// Reads the eleven NetContract fields; floats are fixed-width, while start, level and uid
        /// use packed encoding, so the byte length of a contract varies with those values.
        /// </summary>
        public static GamePlayer.NetContract _ReadNetContract_GamePlayer(NetworkReader reader)
        {
            GamePlayer.NetContract value = new GamePlayer.NetContract();

            value.dailyAmount = reader.ReadSingle();
            // start is a signed long sent as a packed unsigned 64-bit value and cast back on
            // arrival.
            value.start = (long)reader.ReadPackedUInt64();
            value.durationDays = reader.ReadSingle();
            value.pricePerUnit = reader.ReadSingle();
            value.failPenalty = reader.ReadSingle();
            value.partner = reader.ReadString();
            value.suffix = reader.ReadString();
            value.opthres = reader.ReadSingle();
            value.commid = reader.ReadString();
            value.level = (int)reader.ReadPackedUInt32();
            value.uid = (int)reader.ReadPackedUInt32();
            return value;
        }// end:func

        public static GamePlayer.NetContract[] _ReadArrayNetContract_None(NetworkReader reader)
        {
            int len = reader.ReadUInt16();
            if (len == 0)
                return new GamePlayer.NetContract[0];
            GamePlayer.NetContract[] value = new GamePlayer.NetContract[len];
            for (int i = 0; i < len; i++)
            {
                value[i] = _ReadNetContract_GamePlayer(reader);
            }
            return value;
        }// end:func

        /// <summary>
        /// Writes the contract fields in the order _ReadNetContract_GamePlayer expects; each float
        /// or string written here must line up with a ReadSingle or ReadString at the same
        /// position.
        /// </summary>
        public static void _WriteNetContract_GamePlayer(NetworkWriter writer, GamePlayer.NetContract value)
        {
            writer.Write(value.dailyAmount);
            writer.WritePackedUInt64((ulong)value.start);
            writer.Write(value.durationDays);
            writer.Write(value.pricePerUnit);
            writer.Write(value.failPenalty);
            writer.Write(value.partner);
            writer.Write(value.suffix);
            writer.Write(value.opthres);
            writer.Write(value.commid);
            writer.WritePackedUInt32((uint)value.level);
            writer.WritePackedUInt32((uint)value.uid);
        }// end:func

        /// <summary>
        /// Writes a 16-bit contract count, then each contract; a null array goes out as count zero
        /// and comes back as an empty array.
        /// </summary>
        public static void _WriteArrayNetContract_None(NetworkWriter writer, GamePlayer.NetContract[] value)
        {
            if (value == null)
            {
                writer.Write((ushort)0);
                return;
            }
            ushort num = (ushort)value.Length;
            writer.Write(num);
            for (ushort i = 0; i < value.Length; i++)
            {
                _WriteNetContract_GamePlayer(writer, value[(int)i]);
            }
        }// end:func

        /// <summary>
        /// A chat line carries sender then text as two strings; IngameChat and SimpleChatRoom share
        /// this layout but have separate methods because their line types are distinct.
        /// </summary>
        public static IngameChat.stChatLine _ReadstChatLine_IngameChat(NetworkReader reader)
        {
            IngameChat.stChatLine value = new IngameChat.stChatLine();

            value.sender = reader.ReadString();
            value.text = reader.ReadString();
            return value;
        }// end:func

        public static void _WritestChatLine_IngameChat(NetworkWriter writer, IngameChat.stChatLine value)
        {
            writer.Write(value.sender);
            writer.Write(value.text);
        }// end:func

        /// <summary>
        /// GameSetup is five ints, each sent as a packed unsigned value in the order res, bank,
        /// deposit, yield, gametype.
        /// </summary>
        public static LobbyPlayer.GameSetup _ReadGameSetup_LobbyPlayer(NetworkReader reader)
        {
            LobbyPlayer.GameSetup value = new LobbyPlayer.GameSetup();

            value.res = (int)reader.ReadPackedUInt32();
            value.bank = (int)reader.ReadPackedUInt32();
            value.deposit = (int)reader.ReadPackedUInt32();
            value.yield = (int)reader.ReadPackedUInt32();
            value.gametype = (int)reader.ReadPackedUInt32();
            return value;
        }// end:func

        public static void _WriteGameSetup_LobbyPlayer(NetworkWriter writer, LobbyPlayer.GameSetup value)
        {
            writer.WritePackedUInt32((uint)value.res);
            writer.WritePackedUInt32((uint)value.bank);
            writer.WritePackedUInt32((uint)value.deposit);
            writer.WritePackedUInt32((uint)value.yield);
            writer.WritePackedUInt32((uint)value.gametype);
        }// end:func

        /// <summary>
        /// GameGoals uses the same five-packed-int layout as GameSetup, in the order account,
        /// storage, gametime, fields, regions.
        /// </summary>
        public static LobbyPlayer.GameGoals _ReadGameGoals_LobbyPlayer(NetworkReader reader)
        {
            LobbyPlayer.GameGoals value = new LobbyPlayer.GameGoals();

            value.account = (int)reader.ReadPackedUInt32();
            value.storage = (int)reader.ReadPackedUInt32();
            value.gametime = (int)reader.ReadPackedUInt32();
            value.fields = (int)reader.ReadPackedUInt32();
            value.regions = (int)reader.ReadPackedUInt32();
            return value;
        }// end:func

        public static void _WriteGameGoals_LobbyPlayer(NetworkWriter writer, LobbyPlayer.GameGoals value)
        {
            writer.WritePackedUInt32((uint)value.account);
            writer.WritePackedUInt32((uint)value.storage);
            writer.WritePackedUInt32((uint)value.gametime);
            writer.WritePackedUInt32((uint)value.fields);
            writer.WritePackedUInt32((uint)value.regions);
        }// end:func

        /// <summary>
        /// Uses the same two-string layout as the IngameChat line reader.
        /// </summary>
        public static SimpleChatRoom.stChatLine _ReadstChatLine_SimpleChatRoom(NetworkReader reader)
        {
            SimpleChatRoom.stChatLine value = new SimpleChatRoom.stChatLine();

            value.sender = reader.ReadString();
            value.text = reader.ReadString();
            return value;
        }// end:func

        /// <summary>
        /// Writes sender then text, the order _ReadstChatLine_SimpleChatRoom reads them back.
        /// </summary>
        public static void _WritestChatLine_SimpleChatRoom(NetworkWriter writer, SimpleChatRoom.stChatLine value)
        {
            writer.Write(value.sender);
            writer.Write(value.text);
        }// end:func

    } // GeneratedNetworkCode class

}// Unity namespace
