/*
 * Status codes where zero means success and failures count upward from one.
 */
namespace Z1FirmwareUpgrade.Util
{
    enum ErrorCodes
    {
        EXITGOOD = 0,
        BADUSAGE,
        CANTOPENFILE,
        LINEERROR,
        EARLYEOF,
        FILEEXIST,
        LINE_NOCOLON,
        LINE_BADBYTEVAL,
        BADCRC
    }
}
