/*
 * Defines the 16-byte event record and an in-memory list of records. A record holds a type, a
 * running number and 14 data bytes. The database writes a date-time or an ID string into the data
 * bytes, serializes records to the same 16-byte layout, and masks each added type to 7 bits. Each
 * Init starts the list over with a single HEADER record stamped with a time. ContainDateTimeStamp
 * lists the types that RecordContainsDateTimeStamp reports as carrying a date-time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Z1_DatabaseHandler
{
    public class Z1_DatabaseRecord
    {
        /// <summary>
        /// One type byte, one number byte and 14 data bytes.
        /// </summary>
        public const byte RecordSize = 16;
        public Z1_DatabaseRecordTypes Type; // Type
        public byte Number; // Running number
        public byte[] DataByte;
        public const byte MAXIDSize = 8;

        public Z1_DatabaseRecord()
        {
            Init();
        }

        public Z1_DatabaseRecord(Z1_DatabaseRecordTypes tType)
        {
            Type = tType;
            Init();
        }

        private void Init()
        {
            // MAXIDSize + 6 gives the 14 data bytes, which is RecordSize minus the type and number
            // bytes.
            DataByte = new byte[MAXIDSize+6];


        }



    }

    public class Z1_Database
    {
        /// <summary>
        /// Counts records added since the last Init; AddRecord increments it, and being a byte it
        /// wraps to 0 after 255.
        /// </summary>
        private byte RecordNumber;
        public List<Z1_DatabaseRecord> Entries;
        public List<Z1_DatabaseRecordTypes> ContainDateTimeStamp;

        public Z1_Database()
        {
            Entries = new List<Z1_DatabaseRecord>();
            ContainDateTimeStamp = new List<Z1_DatabaseRecordTypes>();
            // make the list
            
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.HEADER);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.DEVICE_RESET);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.BUTTON_ACTIVITY);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.START_TREATMENT);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.STOP_TREATMENT);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.NEW_CONFIG_PARAMETERS);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.NEW_RECIPE);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.OVERRIDE_RECIPE);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.DEVICE_PAUSED);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.DEVICE_UNPAUSED);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.ROLL_RIGHT);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.ROLL_LEFT);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.ROLL_BACK);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.AIRLEAK_START);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.AIRLEAK_STOP);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.DATETIME_STAMP);
            ContainDateTimeStamp.Add(Z1_DatabaseRecordTypes.STP_ACTION);

            // Leaves a new database holding one HEADER record with the current time.
            Init();
        }

        /// <summary>
        /// Create New .. with Running number as 0.
        /// </summary>
        public void Init()
        {
            // Clear the list
            RecordNumber = 0;
            Entries.Clear();

            // Type is set at construction; AddRecord then masks it.
            Z1_DatabaseRecord nRec = new Z1_DatabaseRecord(Z1_DatabaseRecordTypes.HEADER);
            AddDateTimeToRecord(nRec, DateTime.Now);
            AddRecord(nRec);
        }

        /// <summary>
        /// Create New .. with Running number as 0.
        /// </summary>
        public void Init(DateTime now)
        {
            // Clear the list
            RecordNumber = 0;
            Entries.Clear();

            Z1_DatabaseRecord nRec = new Z1_DatabaseRecord(Z1_DatabaseRecordTypes.HEADER);
            AddDateTimeToRecord(nRec, now);
            AddRecord(nRec);
        }

        /// <summary>
        /// Copies a record into a new 16-byte array: type at 0, number at 1, data bytes at 2 to 15.
        /// </summary>
        public void RecordToByteArray(Z1_DatabaseRecord tRec, out byte[] tRecArray)
        {

            tRecArray = new byte[Z1_DatabaseRecord.RecordSize];
            tRecArray[0] = Convert.ToByte(tRec.Type);
            tRecArray[1] = tRec.Number;
            for (int i = 0; i < 14; i++)
            {
                tRecArray[i + 2] = tRec.DataByte[i]; // just copy the byte array
            }
        }

        public void AddDateTimeToRecord(Z1_DatabaseRecord tRec, DateTime tDT)
        {
            // Order here is month, day, year, unlike SendDate; 2024-03-15 13:45:30 gives data
            // bytes 6 to 11 of 3, 15, 24, 13, 45, 30.
            tRec.DataByte[6] = Convert.ToByte(tDT.Month);
            tRec.DataByte[7] = Convert.ToByte(tDT.Day);
            tRec.DataByte[8] = Convert.ToByte(tDT.Year%1000);
            tRec.DataByte[9] = Convert.ToByte(tDT.Hour);
            tRec.DataByte[10] = Convert.ToByte(tDT.Minute);
            tRec.DataByte[11] = Convert.ToByte(tDT.Second);
        }

        public void AddIDStringToRecord(Z1_DatabaseRecord tRec, string tID)
        {
            // The count is the string's character length capped at 8, so "AB12" copies 4 bytes
            // into data bytes 0 to 3, a longer ID is cut to 8 bytes, and the bytes not copied keep
            // their values.
            Buffer.BlockCopy(Encoding.UTF8.GetBytes(tID), 0, tRec.DataByte, 0, Math.Min(tID.Length, Z1_DatabaseRecord.MAXIDSize)); 
        }

        /// <summary>
        /// Add Record to list, and increment RunningNumber.
        /// </summary>
        /// <param name="tRec"></param>
        public void AddRecord(Z1_DatabaseRecord tRec)
        {
            // Clears bit 7 of the type, so 133 becomes 5; the caller's record object itself is
            // changed and then stored by reference.
            tRec.Type &= ( (Z1_DatabaseRecordTypes) 127);
            Entries.Add(tRec);
            RecordNumber++;
        }

        public bool RecordContainsDateTimeStamp(Z1_DatabaseRecordTypes tRecType)
        {
            // Linear search of the 17 types listed in the constructor.
            return ContainDateTimeStamp.Contains(tRecType);
        }

    }
}
