/*
 * Pins down the byte layout of Z1_Database. A new database holds only a HEADER entry, and
 * AddRecord keeps the low seven bits of a record's type. RecordToByteArray gives 16 bytes: type,
 * number and data bytes, with the date and time written over bytes 8 to 13. For example,
 * 2023-01-25 15:13:22 becomes 1, 25, 23, 15, 13, 22: month, day, year minus 2000, hour, minute,
 * second.
 */
using System;
using Xunit;
using Z1_DatabaseHandler;

namespace Z1DeviceLibrary.Tests
{
    public class Z1DatabaseTests
    {
        [Fact]
        public void AddRecordKeepsOnlyTheLowSevenBitsOfTheType()
        {
            Z1_Database db = new Z1_Database();

            // 0x80 | 10 is 138, and masking it to seven bits leaves 10, START_TREATMENT. The
            // records land at Entries[1] and Entries[2] because Entries[0] is the header.
            db.AddRecord(new Z1_DatabaseRecord((Z1_DatabaseRecordTypes)(0x80 | 10)));
            db.AddRecord(new Z1_DatabaseRecord(Z1_DatabaseRecordTypes.STP_ACTION));

            Assert.Equal(Z1_DatabaseRecordTypes.START_TREATMENT, db.Entries[1].Type);
            Assert.Equal(Z1_DatabaseRecordTypes.STP_ACTION, db.Entries[2].Type);
        }

        [Fact]
        public void InitStartsTheDatabaseWithOnlyItsTimeStampedHeader()
        {
            Z1_Database db = new Z1_Database();
            Assert.Equal(Z1_DatabaseRecordTypes.HEADER, Assert.Single(db.Entries).Type);
            // This record is added before Init, so the single entry left afterwards shows that
            // Init drops it.
            db.AddRecord(new Z1_DatabaseRecord(Z1_DatabaseRecordTypes.STP_ACTION));

            db.Init(new DateTime(2023, 1, 25, 15, 13, 22));
            byte[] header;
            db.RecordToByteArray(Assert.Single(db.Entries), out header);

            Assert.Equal(new byte[] { 1, 0, 0, 0, 0, 0, 0, 0, 1, 25, 23, 15, 13, 22, 0, 0 }, header);
        }

        [Fact]
        public void RecordLaysOutTypeNumberDataAndDateTimeIn16Bytes()
        {
            Z1_Database db = new Z1_Database();
            Z1_DatabaseRecord rec = new Z1_DatabaseRecord(Z1_DatabaseRecordTypes.STOP_TREATMENT);
            rec.Number = 7;
            rec.DataByte[0] = 0xAA;
            rec.DataByte[13] = 0xBB;

            db.AddDateTimeToRecord(rec, new DateTime(2023, 1, 25, 15, 13, 22));
            byte[] bytes;
            db.RecordToByteArray(rec, out bytes);

            // 0xAA at byte 2 and 0xBB at byte 15 show that DataByte[i] goes to byte i + 2. Bytes 8
            // to 13 hold the date, and 11 is STOP_TREATMENT's type.
            Assert.Equal(new byte[] { 11, 7, 0xAA, 0, 0, 0, 0, 0, 1, 25, 23, 15, 13, 22, 0, 0xBB }, bytes);
        }
    }
}
