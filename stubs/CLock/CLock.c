/*
 * Stand-in for CLock.dll, the card encoder's library: the encoder is a device and is not rebuilt.
 * Built as libCLock.so beside the program, which Mono loads for DllImport("CLock.dll").
 * The card lying on the encoder is the text file that CLOCK_CARD names: unset, no encoder is
 * attached and dv_connect fails; a missing file is no card, and reads and writes fail.
 * Line 1 is the card number; a write keeps it and puts building, room, doors, arrival and
 * departure on the following lines. Every call answers 0 on success, an error code otherwise.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define NO_ENCODER 1
#define NO_CARD 2

static FILE *open_card(const char *mode)
{
    const char *path = getenv("CLOCK_CARD");
    return path ? fopen(path, mode) : NULL;
}

short dv_connect(short beep)
{
    return getenv("CLOCK_CARD") ? 0 : NO_ENCODER;
}

short dv_disconnect(void)
{
    return 0;
}

short dv_read_card(const char *auth, char *cardno, char *building, char *room, char *commdoors, char *arrival, char *departure)
{
    char *fields[] = { cardno, building, room, commdoors, arrival, departure };
    const size_t sizes[] = { 6, 2, 4, 2, 19, 19 };
    char line[256];
    FILE *card = open_card("r");

    if (!card)
        return NO_CARD;

    for (int i = 0; i < 6 && fgets(line, sizeof line, card); i++)
    {
        size_t length = strcspn(line, "\r\n");
        memcpy(fields[i], line, length < sizes[i] ? length : sizes[i]);
    }
    fclose(card);
    return 0;
}

short dv_write_card(const char *auth, const char *building, const char *room, const char *commdoors, const char *arrival, const char *departure)
{
    char cardno[256] = "";
    FILE *card = open_card("r");

    if (!card)
        return NO_CARD;

    fgets(cardno, sizeof cardno, card);
    fclose(card);
    cardno[strcspn(cardno, "\r\n")] = '\0';

    if (!(card = open_card("w")))
        return NO_CARD;

    fprintf(card, "%s\n%s\n%s\n%s\n%s\n%s\n", cardno, building, room, commdoors, arrival, departure);
    fclose(card);
    return 0;
}
