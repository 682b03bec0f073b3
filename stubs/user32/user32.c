/* Stand-in for user32's GetCaretPos, which Mono on Linux lacks: the caret is always at 0,0. */
typedef struct { int x; int y; } POINT;

int GetCaretPos(POINT *point) {
    point->x = 0;
    point->y = 0;
    return 1;
}
