/* Stand-in for OleCreatePropertyFrame of Windows' olepro32.dll, the property frame that shows
 * settings pages, which these machines lack. It shows nothing: it prints one line with the
 * caption, the number of objects and the CLSID of each page, and answers S_OK. */
#include <stdint.h>
#include <stdio.h>

typedef struct {
  uint32_t data1;
  uint16_t data2, data3;
  uint8_t data4[8];
} GUID;

int OleCreatePropertyFrame(void *owner, int x, int y, const uint16_t *caption, int objects,
                           void **unknowns, int pages, const GUID *pageClsids, int lcid,
                           int reserved, void *pvReserved)
{
  printf("OleCreatePropertyFrame caption=\"");
  for (; caption && *caption; caption++)
    putchar(*caption < 128 ? *caption : '?');
  printf("\" objects=%d pages=", objects);
  for (int i = 0; i < pages; i++) {
    const GUID *g = &pageClsids[i];
    printf("%s{%08x-%04x-%04x-%02x%02x-%02x%02x%02x%02x%02x%02x}", i ? "," : "", g->data1,
           g->data2, g->data3, g->data4[0], g->data4[1], g->data4[2], g->data4[3], g->data4[4],
           g->data4[5], g->data4[6], g->data4[7]);
  }
  printf("\n");
  fflush(stdout);
  return 0;
}
